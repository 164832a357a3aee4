/*
 * Builds the avatar's part of the main scene in code and returns the handles the rest of the scene
 * wires to. Each root object is created inactive, gets its components and references, and is
 * activated only at the end, so its components wake with their fields already filled. The avatar
 * object carries the document and its outfit logic. The follower copies the leader's aspect. The
 * wardrobe's list view drives the avatar's aspect through its buttons. One busy object serves
 * every progress request.
 */
using System.Collections.Generic;
using Cyvanix.Dornetro;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace Cyvanix.Player
{
    /// <summary>What the other parts of the "Main" scene wire to.</summary>
    public class AvatarParts
    {
        public DornetroDocument Document;
        public DornetroAvatarAspect AvatarAspect;
        public AspectListView ListView;
        public GenderSelector GenderSelector;
        public DornetroProgressIndicator ProgressIndicator;
        public DornetroAvatarAspectFollower Follower;
        /// <summary>The busy indicator that the ProgressRequests of the scene show (the ad launchers' too).</summary>
        public GameObject Busy;
    }

    public static partial class Scenes
    {
        /// <summary>Items the scene holds locked until a reaction unlocks them: Glasses and Male Long Hair.</summary>
        public static readonly string[] AvatarLockedItems = { "5543f95e-580d-897d-6242-487873aef7d5", "dab9b2a3-1b02-1dbb-ece0-828c2bfeb988" };

        /// <summary>
        /// The avatar's part of the "Main" scene: the avatar ("Avatar": its document, outfit, storage, favourites,
        /// locked items and loading requests), a follower avatar ("Follower") that takes the leader's gender, and under
        /// the canvas the wardrobe ("Wardrobe": the item list with its buttons, back, close and open, the focused item's
        /// name), the gender picker ("GenderSelector") and the loading and busy indicators ("Loading", "Busy").
        /// Fields are set as the inspector would; the objects wake when built.
        /// </summary>
        public static AvatarParts BuildAvatar(Transform canvas)
        {
            var parts = new AvatarParts();
            // Busy starts hidden and is shared by the avatar's and the item list's progress
            // requests.
            var busy = Ui("Busy", canvas);
            busy.AddComponent<Image>();
            busy.SetActive(false);
            parts.Busy = busy;
            // Loading stays active; it becomes the Indicator of the progress indicator added on
            // the avatar below.
            var loading = Ui("Loading", canvas);
            loading.AddComponent<Image>();

            var avatar = new GameObject("Avatar");
            // Kept inactive so that none of the components added next wakes before its references
            // are set.
            avatar.SetActive(false);
            parts.Document = avatar.AddComponent<DornetroDocument>();
            // Before the outfit, so that it hears the first load.
            parts.ProgressIndicator = avatar.AddComponent<DornetroProgressIndicator>();
            parts.ProgressIndicator.TargetDocument = parts.Document;
            parts.ProgressIndicator.Indicator = loading;
            parts.AvatarAspect = avatar.AddComponent<DornetroAvatarAspect>();
            // An empty list rather than null, as the follower's aspect gets below.
            parts.AvatarAspect.AspectItems = new List<string>();
            var locks = avatar.AddComponent<DornetroLockUnlockItems>();
            // Each id string is wrapped in a DornetroId and added to the lock component, which the
            // aspect is then given as its LockUnlockItems.
            foreach (var id in AvatarLockedItems)
            {
                locks.LockedItems.Add(new DornetroId(id));
            }
            parts.AvatarAspect.LockUnlockItems = locks;
            avatar.AddComponent<AspectFavorites>();
            avatar.AddComponent<AspectStorage>().RandomIfEmpty = false;
            avatar.AddComponent<DornetroDocumentProgressRequest>();
            // The ProgressRequest found on the avatar shows the shared busy object.
            avatar.GetComponent<ProgressRequest>().Indicator = busy;

            var follower = new GameObject("Follower");
            follower.SetActive(false);
            // It has no parent, so this places it 1.5 units along x in world space.
            follower.transform.localPosition = new Vector3(1.5f, 0, 0);
            follower.AddComponent<DornetroAvatarAspect>().AspectItems = new List<string>();
            parts.Follower = follower.AddComponent<DornetroAvatarAspectFollower>();
            parts.Follower.Leader = parts.AvatarAspect;
            // Filters for the follower: "default" machine keywords to include, "obsolete" and
            // "folder" to exclude, and at most 5 items selected on one refresh.
            parts.Follower.IncludingMachineKeywords = new[] { "default" };
            parts.Follower.ExcludingMachineKeywords = new[] { "obsolete", "folder" };
            parts.Follower.MaximumSelectedItemsOnRefresh = 5;

            var wardrobe = Ui("Wardrobe", canvas);
            // Hidden until the end, like the avatar.
            wardrobe.SetActive(false);
            // Expanded holds the scroll list, Close, Back and the inspector; Foldout holds only
            // the Open button.
            var expanded = Ui("Expanded", wardrobe.transform);
            var foldout = Ui("Foldout", wardrobe.transform);
            var scroll = Ui("Scroll", expanded.transform);
            ((RectTransform)scroll.transform).sizeDelta = new Vector2(320, 120);
            var scrollRect = scroll.AddComponent<ScrollRect>();
            // Scrolls sideways only, and Clamped stops the content at its ends.
            scrollRect.vertical = false;
            scrollRect.movementType = ScrollRect.MovementType.Clamped;
            var items = Ui("Items", scroll.transform);
            var itemsRect = (RectTransform)items.transform;
            // Anchors and pivot sit at the left middle, so the row starts at the viewport's left
            // edge and grows rightwards as buttons are added.
            itemsRect.anchorMin = itemsRect.anchorMax = itemsRect.pivot = new Vector2(0, 0.5f);
            itemsRect.anchoredPosition = Vector2.zero;
            items.AddComponent<HorizontalLayoutGroup>().spacing = 10;
            // The width follows the layout's preferred width: the buttons plus 10-unit gaps. That
            // width is the range the ScrollRect scrolls over.
            items.AddComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            scrollRect.content = itemsRect;
            // The viewport itself is the mask used to decide what counts as visible.
            scroll.AddComponent<ScrollRectEnsureVisible>().MaskTransform = (RectTransform)scroll.transform;

            var view = items.AddComponent<AspectListView>();
            parts.ListView = view;
            view.AvatarAspect = parts.AvatarAspect;
            view.LockedItemReaction = items.AddComponent<LockedItemReaction>();
            // This request shows the same busy object as the avatar's request.
            items.GetComponent<ProgressRequest>().Indicator = busy;
            view.ExpandedPanel = expanded;
            view.FoldoutPanel = foldout;
            // The four prefabs differ only in Action: null for ordinary items, and "male",
            // "female" and "random".
            view.ButtonPrefab = AvatarAspectButton("AspectButton", null);
            view.MaleButtonPrefab = AvatarAspectButton("MaleButton", "male");
            view.FemaleButtonPrefab = AvatarAspectButton("FemaleButton", "female");
            view.RandomButtonPrefab = AvatarAspectButton("RandomButton", "random");
            view.FavoritesThumbnail = BlankSprite("Favorites");
            view.FavoriteGetThumbnail = BlankSprite("FavoriteGet");
            view.FavoriteSetThumbnail = BlankSprite("FavoriteSet");
            view.FavoriteClearThumbnail = BlankSprite("FavoriteClear");
            view.UnregisteredFavoriteThumbnail = BlankSprite("UnregisteredFavorite");
            view.RegisteredFavoriteThumbnail = BlankSprite("RegisteredFavorite");
            view.EditThumbnail = BlankSprite("Edit");
            view.FavoriteNumberSprites = new List<Sprite>();
            // Close and Back come from the Transform overload inside the expanded panel, so they
            // are neither registered as resources nor given an Action.
            view.Close = AvatarAspectButton(expanded.transform, "Close");
            view.Close.GetComponent<Button>().onClick.AddListener(view.CloseView);
            view.Back = AvatarAspectButton(expanded.transform, "Back");
            view.Back.GetComponent<Button>().onClick.AddListener(view.BackFolder);
            // Open is the only control in the foldout panel.
            ImageButton(foldout.transform, "Open").onClick.AddListener(view.OpenView);

            var inspector = Ui("Inspector", expanded.transform).AddComponent<AspectInspector>();
            // The name panel is an Image on the inspector's own object, and the Name text is its
            // child.
            inspector.NamePanel = inspector.gameObject.AddComponent<Image>();
            inspector.Name = Ui("Name", inspector.transform).AddComponent<Text>();

            var genderObject = Ui("GenderSelector", canvas);
            genderObject.SetActive(false);
            parts.GenderSelector = genderObject.AddComponent<GenderSelector>();
            // The gender selector acts on the list view, not directly on the aspect.
            parts.GenderSelector.Target = view;
            var selector = Ui("Selector", genderObject.transform);
            // The Male and Female buttons under Selector start hidden.
            selector.SetActive(false);
            parts.GenderSelector.Selector = (RectTransform)selector.transform;
            ImageButton(selector.transform, "Male").onClick.AddListener(parts.GenderSelector.ResetToDefaultMale);
            ImageButton(selector.transform, "Female").onClick.AddListener(parts.GenderSelector.ResetToDefaultFemale);

            // The avatar is activated first, so its components wake before the follower, wardrobe
            // and gender selector that refer to them.
            avatar.SetActive(true);
            follower.SetActive(true);
            wardrobe.SetActive(true);
            genderObject.SetActive(true);
            return parts;
        }

        // The wardrobe's item button, a prefab: thumbnail, number, selected, equipped and locked marks, its name.
        static AspectButton AvatarAspectButton(string name, string action)
        {
            // The cast picks the Transform overload; a bare null would fit both (string, string)
            // and (Transform, string) and fail to compile.
            var button = AvatarAspectButton((Transform)null, name);
            button.Action = action;
            // Registered under "Avatar/" plus its name, for example "Avatar/MaleButton".
            Host.RegisterResource("Avatar/" + name, button.gameObject);
            return button;
        }

        static AspectButton AvatarAspectButton(Transform parent, string name)
        {
            // ImageButton supplies the Button that becomes LockableButton.
            var button = ImageButton(parent, name).gameObject.AddComponent<AspectButton>();
            button.LockableButton = button.GetComponent<Button>();
            button.ThumbnailImage = Ui("Thumbnail", button.transform).AddComponent<Image>();
            button.SubImage = Ui("Number", button.transform).AddComponent<Image>();
            // The Number, Selected and Locked marks start disabled; Thumbnail and Equipped start
            // enabled.
            button.SubImage.enabled = false;
            button.SelectedImage = Ui("Selected", button.transform).AddComponent<Image>();
            button.SelectedImage.enabled = false;
            button.EquippedImage = Ui("Equipped", button.transform).AddComponent<Image>();
            button.LockedImage = Ui("Locked", button.transform).AddComponent<Image>();
            button.LockedImage.enabled = false;
            button.Text = Ui("Text", button.transform).AddComponent<Text>();
            return button;
        }

    }
}
