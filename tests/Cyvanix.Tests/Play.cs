using System;
using System.IO;
using System.Linq;
using Cyvanix.Dornetro;
using Cyvanix.Player;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Cyvanix.Tests
{
    // What the test files share: a new state folder (a new device), a scene of the Player's kind, frames, waiting on
    // frames, a tap.
    static class Play
    {
        internal static string NewState()
        {
            return Directory.CreateTempSubdirectory("cyvanix").FullName;
        }

        // A scene as the Player builds them, on the state folder: the event system, the canvas and what build puts
        // under it, over the sample repository's paged export; loaded and run for a frame.
        internal static void Scene(string state, Action<Transform> build)
        {
            var root = Program.FindRoot();
            Host.Reset(Path.Combine(root, "Assets"), state);
            Program.ExportPagedAssets(root);
            Host.RegisterScene("Main", () =>
            {
                Scenes.Create("EventSystem", null, typeof(EventSystem));
                build(Scenes.Create("Canvas", null, typeof(RectTransform), typeof(Canvas)).transform);
            });
            Application.LoadLevel("Main");
            Host.Step(Program.FrameTime);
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

        // The wardrobe's button for the item or folder of the name.
        internal static AspectButton Button(AvatarParts parts, string name)
        {
            return parts.ListView.Buttons.Single(i => i.Link != null && i.Link.Name == name);
        }

        internal static void Tap(GameObject go)
        {
            Program.Click(go);
            Frames(5);
        }
    }
}
