using System;
using Cyvanix.Dornetro;
using Cyvanix.Dornetro.DanceAndMusic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Cyvanix.Player
{
    /// <summary>
    /// The scenes of the build, as the editor would save them: each builder creates the scene's objects and
    /// sets the fields that the inspector sets, only what the scene's jobs need.
    /// </summary>
    public static partial class Scenes
    {
        public const string First = "Launcher";

        public static void Register()
        {
            Host.RegisterScene(First, BuildLauncher);
            Host.RegisterScene("Main", BuildMain);
            RegisterFloorScenes();
        }

        /// <summary>A GameObject with the given components, under the parent when one is given.</summary>
        public static GameObject Create(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name, components);
            if (parent != null)
                go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>A UI object: as Create, with a RectTransform.</summary>
        static GameObject Ui(string name, Transform parent, params Type[] components)
        {
            var go = Create(name, parent, components);
            if (go.GetComponent<RectTransform>() == null)
                go.AddComponent<RectTransform>();
            return go;
        }

        /// <summary>A button whose image is its target graphic.</summary>
        static UnityEngine.UI.Button ImageButton(Transform parent, string name)
        {
            var go = Ui(name, parent);
            var button = go.AddComponent<UnityEngine.UI.Button>();
            button.targetGraphic = go.AddComponent<UnityEngine.UI.Image>();
            return button;
        }

        /// <summary>A blank sprite standing for the art the scene names.</summary>
        static Sprite BlankSprite(string name)
        {
            var sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        /// <summary>The first scene: the expansion-file check, the splash and the preference reset tool.</summary>
        public static void BuildLauncher()
        {
            var launcher = Create("Launcher", null);
            launcher.SetActive(false);
            var downloader = launcher.AddComponent<AndroidObbDownloader>();
            downloader.nextScene = "Main";
            downloader.DownloadDescription = Create("DownloadDescription", launcher.transform).transform;
            downloader.StartDownloadButton = Create("StartDownloadButton", launcher.transform, typeof(UnityEngine.UI.Button)).transform;
            downloader.ExternalStorageIsNotAvailable = Create("ExternalStorageIsNotAvailable", launcher.transform).transform;
            UnityEngine.UI.Button start = downloader.StartDownloadButton.GetComponent<UnityEngine.UI.Button>();
            start.onClick.AddListener(downloader.StartDownload);
            launcher.AddComponent<Splash>();
            var reset = launcher.AddComponent<ResetPlayerPrefs>();
            reset.ResetOnStart = false;
            reset.NextLevel = "Main";
            Create("EventSystem", null, typeof(EventSystem));
            launcher.SetActive(true);
        }

        /// <summary>
        /// The dance and music scene: the media player, the avatar and its wardrobe, the dance floor, the ads, the splash
        /// and the AppSteroid SDK, wired to each other as the scene's inspector wires them.
        /// </summary>
        public static void BuildMain()
        {
            Create("EventSystem", null, typeof(EventSystem));
            var camera = Create("Main Camera", null, typeof(UnityEngine.Camera)).GetComponent<UnityEngine.Camera>();
            var canvas = Create("Canvas", null, typeof(RectTransform), typeof(Canvas)).transform;
            var player = BuildMedia(canvas);
            var avatar = BuildAvatar(canvas);
            var body = avatar.Document.gameObject;
            var synchronizer = BuildDance(avatar, player);
            var modes = BuildFloor(canvas, camera, avatar, player, synchronizer);
            var controller = modes.GetComponent<DanceAndMusicModeAdvancedController>();
            avatar.ProgressIndicator.TargetAutomaton = body.GetComponent<DornetroAutomaton>();
            avatar.GenderSelector.WillBeStartedOnHideSelector = modes;
            Host.Find("Canvas/MediaPanel/AvatarOpen").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(controller.GoToMyRoom);
            avatar.ListView.LockedItemReaction = BuildAds((RectTransform)Host.Find("Canvas/Wardrobe/Expanded").transform);
            foreach (var request in Host.Find("Ads").GetComponentsInChildren<ProgressRequest>(true))
                request.Indicator = avatar.Busy;
            BuildSplash(canvas, player, avatar.GenderSelector, controller);
            var community = AppSteroidScene.Build("Main").GetComponent<FASLoader>();
            ImageButton(canvas, "CommunityButton").onClick.AddListener(community.Go);
        }
    }
}
