using System;
using System.IO;
using Cyvanix.Player;
using UnityEngine;
using Xunit;

namespace Cyvanix.Tests
{
    // What the test files share: a new state folder (a new device), frames, waiting on frames, a tap.
    static class Play
    {
        internal static string NewState()
        {
            return Directory.CreateTempSubdirectory("cyvanix").FullName;
        }

        internal static void Frames(int count)
        {
            for (var i = 0; i < count; i++) Host.Step(Program.FrameTime);
        }

        internal static void Until(Func<bool> done, float seconds = 10)
        {
            for (var t = 0f; !done() && t < seconds; t += Program.FrameTime) Host.Step(Program.FrameTime);
            Assert.True(done());
        }

        internal static T Await<T>(Action<Action<T>> start)
        {
            T result = default;
            var done = false;
            start(i => { result = i; done = true; });
            Until(() => done);
            return result;
        }

        internal static void Tap(GameObject go)
        {
            Program.Click(go);
            Frames(5);
        }
    }
}
