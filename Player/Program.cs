using System;

namespace Cyvanix.Player
{
    // The start: does Unity's part (scenes, frames, input) for the app. Filled by issue 2.
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("Cyvanix Player");
            return 0;
        }
    }
}
