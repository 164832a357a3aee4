using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cyvanix.Dornetro;
using Cyvanix.Player;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Cyvanix.Tests
{
    /// <summary>
    /// The avatar in the scene and the wardrobe (issue 6), on the avatar part of the Player's "Main" scene over the
    /// sample repository.
    /// </summary>
    [Collection("Unity")]
    public class AvatarTests : IDisposable
    {
        static readonly Guid MaleBody = new Guid("1f136dd2-5523-6032-338c-3addd3c35bc5");
        static readonly Guid FemaleBody = new Guid("e3f2a727-9ec6-356b-64c9-69b8f55db6b1");
        static readonly Guid MaleShortHair = new Guid("5fd2a13d-ba5c-fa26-2745-a660bcf2fe5c");
        static readonly Guid MaleLongHair = new Guid("dab9b2a3-1b02-1dbb-ece0-828c2bfeb988");

        readonly string state = Path.Combine(Path.GetTempPath(), "cyvanix-avatar-" + Guid.NewGuid().ToString("N"));
        AvatarParts parts;

        public void Dispose()
        {
            if (Directory.Exists(state)) Directory.Delete(state, true);
        }

        /// <summary>Starts the app's avatar part as the Player does, on the state folder of this test (a restart keeps it).</summary>
        void Start()
        {
            var root = Program.FindRoot();
            Host.Reset(Path.Combine(root, "Assets"), state);
            Program.ExportPagedAssets(root);
            Host.RegisterScene("Avatar", () =>
            {
                Scenes.Create("EventSystem", null, typeof(EventSystem));
                parts = Scenes.BuildAvatar(Scenes.Create("Canvas", null, typeof(RectTransform), typeof(Canvas)).transform);
            });
            Application.LoadLevel("Avatar");
            Frames(2);
        }

        static void Frames(int count)
        {
            for (var i = 0; i < count; i++) Host.Step(1f / 30);
        }

        static void Click(GameObject go)
        {
            ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            Frames(5);
        }

        AspectButton[] Buttons => parts.ListView.Buttons;

        AspectButton Button(string name) => Buttons.Single(i => i.Link != null && i.Link.Name == name);

        List<Guid> Worn => parts.AvatarAspect.Aspect.Models.Select(i => i.Id).ToList();

        [Fact]
        public void FirstRunPicksAGenderAndTheDefaultAvatarAppears()
        {
            Start();
            Assert.True(Host.Find("Canvas/GenderSelector/Selector").activeSelf);
            Document updated = null;
            parts.Document.DocumentUpdated += () => updated = parts.Document.IntegratedModelDocument;

            Click(Host.Find("Canvas/GenderSelector/Selector/Female"));

            Assert.False(Host.Find("Canvas/GenderSelector/Selector").activeSelf);
            Assert.True(parts.GenderSelector.AvatarCreated);
            Assert.Equal(Gender.Female, parts.AvatarAspect.Gender);
            Assert.Contains(FemaleBody, Worn);
            Assert.Same(parts.Document.IntegratedModelDocument, updated);
            Assert.NotEmpty(updated.Models);
            var models = parts.Document.GetComponentsInChildren<DornetroModel>();
            Assert.Equal(updated.Models.Count, models.Length);
            Assert.True(models.All(i => i.SkinnedMeshRenderer.enabled && i.SkinnedMeshRenderer.sharedMesh.vertices.Length > 0));
            Assert.Contains(models.SelectMany(i => i.SkinnedMeshRenderer.bones), i => i.name == "Head");
        }
    }
}
