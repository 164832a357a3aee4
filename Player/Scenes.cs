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
        }

        /// <summary>A GameObject with the given components, under the parent when one is given.</summary>
        public static GameObject Create(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name, components);
            if (parent != null)
                go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>The first scene: the expansion-file check, the splash.</summary>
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
            Create("EventSystem", null, typeof(EventSystem));
            launcher.SetActive(true);
        }

        /// <summary>The dance and music scene.</summary>
        public static void BuildMain()
        {
            Create("EventSystem", null, typeof(EventSystem));
            Create("Main Camera", null, typeof(UnityEngine.Camera));
            AppSteroidScene.Build("Main");
        }
    }
}
