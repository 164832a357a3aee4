/*
 * Drives the avatar part of the Player's scene in a live Unity host and checks what a user would
 * see: the first-run gender choice, the rendered and animated model, wardrobe navigation,
 * favourites, locked items, random outfits, the follower and the busy indicator. Each test
 * instance gets its own state folder from Play.NewState. Start builds the scene on that folder,
 * taps go through Play.Tap or Open, and results are read back through the parts handle and the
 * Worn id list. Calling Start a second time in one test rebuilds the scene on the same folder, so
 * only what the app stored there carries over. Dispose removes the folder afterwards.
 */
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
        /// <summary>
        /// Ids of registry items in the sample repository. Tests look for them in Worn to tell
        /// which items are equipped, so they must match the repository's documents.
        /// </summary>
        static readonly Guid MaleBody = new Guid("1f136dd2-5523-6032-338c-3addd3c35bc5");
        static readonly Guid FemaleBody = new Guid("e3f2a727-9ec6-356b-64c9-69b8f55db6b1");
        static readonly Guid MaleShortHair = new Guid("5fd2a13d-ba5c-fa26-2745-a660bcf2fe5c");
        static readonly Guid FemaleShortHair = new Guid("199811bc-b0c4-dcc7-b454-72ee73b860ca");
        static readonly Guid FemaleLongHair = new Guid("03a68749-ffa2-184b-328d-858f2757deb7");
        static readonly Guid MaleLongHair = new Guid("dab9b2a3-1b02-1dbb-ece0-828c2bfeb988");
        static readonly Guid DanceClap = new Guid("1f4af032-883e-bd9a-bcf1-b42a2c7e35e2");

        /// <summary>
        /// xUnit creates a new instance for every fact, so each test gets a fresh folder and no
        /// test sees another's saved look, favourites or unlocks.
        /// </summary>
        readonly string state = Play.NewState();
        /// <summary>
        /// Assigned by the Start callback. A second Start replaces it, so anything needed from the
        /// earlier scene must be read before that.
        /// </summary>
        AvatarParts parts;

        public void Dispose()
        {
            // The existence check covers a test that never wrote to its folder. The delete is
            // recursive because the app keeps files inside it.
            if (Directory.Exists(state)) Directory.Delete(state, true);
        }

        /// <summary>Starts the app's avatar part as the Player does, on the state folder of this test (a restart keeps it).</summary>
        void Start()
        {
            // Play.Scene hands over the canvas, and the avatar parts built on it are kept so the
            // helpers below can reach the list view, aspect and document.
            Play.Scene(state, canvas => parts = Scenes.BuildAvatar(canvas));
            // Advances one frame so the newly built objects have run their start-up before the
            // test taps or asserts.
            Play.Frames(1);
        }

        /// <summary>
        /// Read afresh on each access, so it always gives the listing of the folder opened last.
        /// </summary>
        AspectButton[] Buttons => parts.ListView.Buttons;

        AspectButton Button(string name) => Play.Button(parts, name);

        /// <summary>
        /// Builds a new list on every read. A test can keep an earlier snapshot (as male does) and
        /// compare it with the look after later changes.
        /// </summary>
        List<Guid> Worn => parts.AvatarAspect.Aspect.Models.Select(i => i.Id).ToList();

        [Fact]
        public void FirstRunPicksAGenderAndTheDefaultAvatarAppears()
        {
            Start();
            Assert.True(Host.Find("Canvas/GenderSelector/Selector").activeSelf);
            // Captures what the component exposes when DocumentUpdated fires, so the test can
            // check the event came with the same integrated document that remains afterwards.
            Document updated = null;
            parts.Document.DocumentUpdated += () => updated = parts.Document.IntegratedModelDocument;

            Play.Tap(Host.Find("Canvas/GenderSelector/Selector/Female"));

            Assert.False(Host.Find("Canvas/GenderSelector/Selector").activeSelf);
            Assert.True(parts.GenderSelector.AvatarCreated);
            Assert.Equal(Gender.Female, parts.AvatarAspect.Gender);
            Assert.Contains(FemaleBody, Worn);
            Assert.Same(parts.Document.IntegratedModelDocument, updated);
            Assert.NotEmpty(updated.Models);
            // There is one DornetroModel per model in the integrated document. Each must render a
            // non-empty mesh, and their skeletons together must contain a bone named Head.
            var models = parts.Document.GetComponentsInChildren<DornetroModel>();
            Assert.Equal(updated.Models.Count, models.Length);
            Assert.True(models.All(i => i.SkinnedMeshRenderer.enabled && i.SkinnedMeshRenderer.sharedMesh.vertices.Length > 0));
            Assert.Contains(models.SelectMany(i => i.SkinnedMeshRenderer.bones), i => i.name == "Head");
        }

        [Fact]
        public void AvatarLooksAroundAndBlinks()
        {
            Start();
            Play.Tap(Host.Find("Canvas/GenderSelector/Selector/Male"));
            var model = parts.Document.DornetroModels[0];
            var morphs = model.Player.Model.Morphs;
            // Vertex positions before any morph plays, used below to measure how far the drawn
            // mesh has moved.
            var rest = model.Player.Model.Vertices.Select(i => i.Position).ToArray();
            // A blink comes within 15 seconds; the lid closes within a frame.
            Play.Until(() => morphs.Single(m => m.Names.Default == "Blink").Weight == 1, 16);
            // A positive weight on an Eye_ morph shows the avatar looking around.
            Assert.Contains(morphs, m => m.Names.Default.StartsWith("Eye_") && m.Weight > 0);
            // The largest distance of any rendered vertex from its rest position must exceed 0.02.
            // This shows the morph weights reach the mesh that is actually drawn.
            Assert.True(model.SkinnedMeshRenderer.sharedMesh.vertices.Zip(rest, (a, b) => (a - b).magnitude).Max() > 0.02f);
        }

        [Fact]
        public void AnimationLoadsFromItsAsset()
        {
            Start();
            Play.Tap(Host.Find("Canvas/GenderSelector/Selector/Male"));

            parts.Document.LoadAnimationFromAsset(DanceClap);

            // The load finishes later, so the test waits until the first model reports the
            // animation by name.
            Play.Until(() => parts.Document.DornetroModels[0].dornetroAnimation?.Name == "DanceClap");
        }

        [Fact]
        public void WardrobeBrowsesEquipsGoesBackAndMarksItsButtons()
        {
            Start();
            Play.Tap(Host.Find("Canvas/GenderSelector/Selector/Female"));
            Assert.True(Host.Find("Canvas/Wardrobe/Expanded").activeSelf);
            // The wardrobe's root listing, in display order.
            Assert.Equal(new[] { "Favorites", "Male's default", "Female's default", "Random", "Home" }, Buttons.Select(i => i.Link.Name));

            Open("Home");
            Assert.Equal(new[] { "Hair", "Eyes", "Tops", "Bottoms", "Options" }, Buttons.Select(i => i.Link.Name));
            Open("Hair");
            Assert.Equal(new[] { "Female Short Hair", "Female Long Hair" }, Buttons.Select(i => i.Link.Name));
            // On entering the folder, the hair from the female default look is both marked
            // equipped and selected.
            Assert.True(Button("Female Short Hair").Equipped);
            Assert.True(Button("Female Short Hair").Selected);
            // A refresh selects the new listing's equipped button, not the old one about to go.
            parts.ListView.RefreshFolder();
            // One frame lets the refreshed listing replace the old buttons before Button looks
            // them up.
            Play.Frames(1);
            Assert.True(Button("Female Short Hair").Selected);
            Assert.False(Button("Female Long Hair").Locked);
            // The inspector shows the name of the selected item.
            Assert.Equal("Female Short Hair", Host.Find("Canvas/Wardrobe/Expanded/Inspector/Name").GetComponent<Text>().text);
            // Thumbnails arrive over several frames. After ten frames every button must have its
            // sprite.
            Play.Frames(10);
            Assert.All(Buttons, i => Assert.NotNull(i.ThumbnailImage.sprite));

            // Equipping the long hair replaces the short hair rather than adding to it, and the
            // equipped marks move with it.
            Open("Female Long Hair");
            Assert.Contains(FemaleLongHair, Worn);
            Assert.DoesNotContain(FemaleShortHair, Worn);
            Assert.True(Button("Female Long Hair").Equipped);
            Assert.False(Button("Female Short Hair").Equipped);

            // Back returns from Hair to Home, where Options is opened next.
            Play.Tap(Host.Find("Canvas/Wardrobe/Expanded/Back"));
            Open("Options");
            Assert.Equal(new[] { "Glasses", "No Glasses" }, Buttons.Select(i => i.Link.Name));
            // A locked item's button shows as locked, and its lock button accepts no clicks.
            Assert.True(Button("Glasses").Locked);
            Assert.False(Button("Glasses").LockableButton.interactable);
            Play.Tap(Host.Find("Canvas/Wardrobe/Expanded/Back"));
            // Back from Options lands on Home, whose first entry is Hair.
            Assert.Equal("Hair", Buttons[0].Link.Name);
            // Closing folds the wardrobe into its foldout. Reopening starts at the root listing,
            // not at the folder last shown.
            Play.Tap(Host.Find("Canvas/Wardrobe/Expanded/Close"));
            Assert.False(Host.Find("Canvas/Wardrobe/Expanded").activeSelf);
            Assert.True(Host.Find("Canvas/Wardrobe/Foldout").activeSelf);
            Play.Tap(Host.Find("Canvas/Wardrobe/Foldout/Open"));
            Assert.True(Host.Find("Canvas/Wardrobe/Expanded").activeSelf);
            Assert.Equal("Favorites", Buttons[0].Link.Name);
        }

        /// <summary>
        /// Each name is looked up only after the previous tap, so a sequence can walk down folders
        /// whose buttons exist only once their parent has been opened.
        /// </summary>
        void Open(params string[] names)
        {
            foreach (var name in names) Play.Tap(Button(name).gameObject);
        }

        [Fact]
        public void LookAndFavouritesAreKeptAcrossARestart()
        {
            Start();
            Play.Tap(Host.Find("Canvas/GenderSelector/Selector/Male"));
            var male = Worn;
            // Stores the current look in favourite slot 1. The slot must hold the same ids in the
            // same order, and its button switches to the registered thumbnail.
            Open("Favorites", "Register as a favorite", "Register to the fave 1");
            var favorite = parts.AvatarAspect.GetComponent<AspectFavorites>().Aspects[0];
            Assert.Equal(male, favorite.Models.Select(i => i.Id));
            Assert.Equal("RegisteredFavorite", Button("Register to the fave 1").ThumbnailImage.sprite.name);

            // Two frames let the reset to the female default take effect.
            parts.ListView.ResetToDefaultFemale();
            Play.Frames(2);
            Assert.Contains(FemaleBody, Worn);
            // Applying the favourite restores both the male items and the male gender.
            Open("Favorites", "Apply a favorite", "Apply the fave 1");
            Assert.Equal(male, Worn);
            Assert.Equal(Gender.Male, parts.AvatarAspect.Gender);
            // Ending on the female default lets the restart check tell the saved current look
            // apart from the saved favourite.
            parts.ListView.ResetToDefaultFemale();
            Play.Frames(2);

            // Rebuilds the scene on the same state folder. The selector stays hidden, the female
            // look returns as a single model, and slot 1 still holds the male ids.
            Start();
            Assert.False(Host.Find("Canvas/GenderSelector/Selector").activeSelf);
            Assert.True(parts.GenderSelector.AvatarCreated);
            Assert.Contains(FemaleBody, Worn);
            Assert.Equal(Gender.Female, parts.Document.IntegratedModelDocument.Tag.Gender);
            Assert.Single(parts.Document.GetComponentsInChildren<DornetroModel>());
            Assert.Equal(male, parts.AvatarAspect.GetComponent<AspectFavorites>().Aspects[0].Models.Select(i => i.Id));

            // Clearing empties the slot's model list and puts back the unregistered thumbnail.
            Open("Favorites", "Clear a favorite", "Clear the fave 1");
            Assert.Empty(parts.AvatarAspect.GetComponent<AspectFavorites>().Aspects[0].Models);
            Assert.Equal("UnregisteredFavorite", Button("Clear the fave 1").ThumbnailImage.sprite.name);
        }

        [Fact]
        public void LockedItemIsUnlockedByTheReactionAndStaysUnlocked()
        {
            Start();
            Play.Tap(Host.Find("Canvas/GenderSelector/Selector/Male"));
            Open("Home", "Hair");
            Assert.True(Button("Male Long Hair").Locked);
            // The first tap on a locked item only unlocks it, and the item is not worn yet. The
            // second tap equips it.
            Play.Tap(Button("Male Long Hair").gameObject);
            Assert.False(Button("Male Long Hair").Locked);
            Assert.DoesNotContain(MaleLongHair, Worn);
            Play.Tap(Button("Male Long Hair").gameObject);
            Assert.Contains(MaleLongHair, Worn);

            // After the restart the item is still worn and still unlocked, so both were kept in
            // the state folder.
            Start();
            Assert.Contains(MaleLongHair, Worn);
            Open("Home", "Hair");
            Assert.False(Button("Male Long Hair").Locked);
            Assert.True(Button("Male Long Hair").Equipped);
        }

        [Fact]
        public void RandomOutfitLeavesLockedItemsOut()
        {
            Start();
            Play.Tap(Host.Find("Canvas/GenderSelector/Selector/Male"));
            // Seeding the generator makes the eight random outfits the same on every run.
            parts.ListView.Random = new System.Random(3);
            // A lazy query over the scene's locked item ids, evaluated again by each Intersect.
            var locked = Scenes.AvatarLockedItems.Select(i => new Guid(i));
            for (var i = 0; i < 8; i++)
            {
                Play.Tap(Button("Random").gameObject);
                Assert.Contains(MaleBody, Worn);
                Assert.Empty(Worn.Intersect(locked));
                // The document's children must be exactly its models: one child per model, and
                // DornetroModels must match the hierarchy's components in order. This means no
                // model object from an earlier outfit is left behind.
                Assert.Equal(parts.Document.IntegratedModelDocument.Models.Count, parts.Document.transform.childCount);
                Assert.Equal(parts.Document.DornetroModels, parts.Document.GetComponentsInChildren<DornetroModel>());
            }
        }

        [Fact]
        public void FollowerTakesTheLeadersGender()
        {
            Start();
            Play.Tap(Host.Find("Canvas/GenderSelector/Selector/Female"));
            // The follower has its own avatar aspect and copies the leader's gender and matching
            // body.
            var follower = parts.Follower.AvatarAspect;
            Assert.Equal(Gender.Female, follower.Gender);
            Assert.Contains(FemaleBody, follower.Aspect.Models.Select(i => i.Id));

            // Switching the leader to the male default swaps the follower's body, gender and
            // document tag, and leaves it with a single model.
            Play.Tap(Button("Male's default").gameObject);
            Assert.Equal(Gender.Male, follower.Gender);
            Assert.Contains(MaleBody, follower.Aspect.Models.Select(i => i.Id));
            Assert.DoesNotContain(FemaleBody, follower.Aspect.Models.Select(i => i.Id));
            Assert.Equal(Gender.Male, follower.DornetroDocument.IntegratedModelDocument.Tag.Gender);
            Assert.Single(follower.GetComponentsInChildren<DornetroModel>());
        }

        [Fact]
        public void LoadingIndicatorsShowWhileADocumentLoads()
        {
            Start();
            var busy = Host.Find("Canvas/Busy");
            Assert.False(Host.Find("Canvas/Loading").activeSelf);
            var shown = new List<bool>();
            // Records whether the busy indicator is active at the start and at the end of the
            // document update.
            parts.Document.DocumentUpdating += () => shown.Add(busy.activeSelf);
            parts.Document.DocumentUpdated += () => shown.Add(busy.activeSelf);

            Program.Click(Button("Male's default").gameObject);
            Assert.True(busy.activeSelf);
            Play.Frames(5);

            // Both events fired while busy was active, and five frames later busy has turned off.
            Assert.Equal(new[] { true, true }, shown);
            Assert.False(busy.activeSelf);
        }

        [Fact]
        public void LoadingIndicatorGoesWhenTheAvatarFileIsMissing()
        {
            Start();
            var busy = Host.Find("Canvas/Busy");

            // On the device, through the package; then elsewhere, from the file system.
            parts.Document.LoadAvatarDocument("missing.fren");
            // Five frames allow the package read to fail, after which busy must be off.
            Play.Frames(5);
            Assert.False(busy.activeSelf);
            // Reporting a Windows player sends the load through the file system. There, busy is
            // already off right after the call, with no frames run.
            Host.Platform = RuntimePlatform.WindowsPlayer;
            parts.Document.LoadAvatarDocument("missing.fren");
            Assert.False(busy.activeSelf);
        }

        [Fact]
        public void AspectListingAnItemTwiceLoadsAgainFromTheCache()
        {
            Start();
            var registry = parts.AvatarAspect.Registrar.Items;
            // Builds a male aspect from registry items by id. Single throws if an id is absent or
            // listed twice in the registry.
            AvatarAspect Aspect(params Guid[] ids) => new AvatarAspect { Gender = Gender.Male, Models = ids.Select(i => registry.Single(j => j.Id == i)).ToList() };
            parts.AvatarAspect.Apply(Aspect(MaleBody, MaleShortHair));
            var first = parts.Document.IntegratedModelDocument;

            // Listing the body twice produces a new integrated document whose first model has more
            // vertices than before. The rendered mesh carries that same count.
            parts.AvatarAspect.Apply(Aspect(MaleBody, MaleBody, MaleShortHair));
            Play.Frames(1);
            var vertices = parts.Document.IntegratedModelDocument.Models[0].Vertices.Count;
            Assert.NotSame(first, parts.Document.IntegratedModelDocument);
            Assert.True(vertices > first.Models[0].Vertices.Count);
            Assert.Equal(vertices, parts.Document.GetComponentInChildren<DornetroModel>().SkinnedMeshRenderer.sharedMesh.vertices.Length);
        }

        [Fact]
        public void EmptyAvatarGetsTheDefaultItemOnStart()
        {
            Start();
            var go = new GameObject("Empty");
            // The object stays inactive while its components are configured, so they see
            // LoadOnAwake off and the female gender when they wake.
            go.SetActive(false);
            var aspect = go.AddComponent<DornetroAvatarAspect>();
            aspect.LoadOnAwake = false;
            aspect.Gender = Gender.Female;
            go.AddComponent<AspectChangeIfEmptyOnStart>().AvatarAspect = aspect;
            go.SetActive(true);
            // One frame lets AspectChangeIfEmptyOnStart run its start, which fills the empty
            // aspect with the default body for its gender.
            Play.Frames(1);
            Assert.Contains(FemaleBody, aspect.Aspect.Models.Select(i => i.Id));
        }

        // An optional object is hidden only when it is meant for debug builds (the app is a release build).
        [Fact]
        public void OptionalObjectIsHiddenOnlyWhenMeantForDebugBuilds()
        {
            // Resets the host on the project's Assets without building the avatar scene.
            Host.Reset(Path.Combine(Program.FindRoot(), "Assets"), state);
            var shown = new GameObject("Shown");
            shown.AddComponent<Optional>();
            var debug = new GameObject("Debug");
            // Inactive while configured, so Optional sees OnlyOnDebugBuild set when it wakes.
            debug.SetActive(false);
            debug.AddComponent<Optional>().OnlyOnDebugBuild = true;
            debug.SetActive(true);
            Assert.True(shown.activeSelf);
            Assert.False(debug.activeSelf);
        }

        [Fact]
        public void SelectingAButtonScrollsItIntoView()
        {
            Start();
            Play.Tap(Host.Find("Canvas/GenderSelector/Selector/Male"));
            Open("Home");
            var scroll = Host.Find("Canvas/Wardrobe/Expanded/Scroll").GetComponent<ScrollRect>();
            // The Home listing starts scrolled fully to the left.
            Assert.Equal(0f, scroll.horizontalNormalizedPosition, 3);
            var options = Button("Options");
            // A right-button pointer click selects Options. One frame later the view has scrolled
            // fully to the right.
            ExecuteEvents.Execute(options.gameObject, new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Right }, ExecuteEvents.pointerClickHandler);
            Play.Frames(1);
            Assert.True(options.Selected);
            Assert.Equal(1f, scroll.horizontalNormalizedPosition, 3);
            var view = (RectTransform)scroll.transform;
            // The point 100 units right of the button's origin, in the view's local space, must
            // lie within the view's rect, allowing 0.01 at the right edge.
            var right = view.InverseTransformPoint(options.transform.TransformPoint(new Vector3(100, 0, 0))).x;
            Assert.InRange(right, view.rect.xMin, view.rect.xMax + 0.01f);
        }
    }
}
