using Cyvanix.AppSteroid.Gui;
using UnityEngine;
using UnityEngine.UI;

namespace Cyvanix.Player
{
    /// <summary>
    /// The "VideoSharingGUI" resource FASPlayVideo instantiates: a canvas with the video's path
    /// ("Path") and a close button ("Close").
    /// </summary>
    public static class VideoSharingGUIPrefab
    {
        public static void Register()
        {
            GameObject gui = new GameObject("VideoSharingGUI");
            gui.AddComponent<Canvas>();
            VideoSharingGUI sharing = gui.AddComponent<VideoSharingGUI>();
            GameObject path = new GameObject("Path");
            path.transform.SetParent(gui.transform, false);
            sharing.videoFilePathText = path.AddComponent<Text>();
            GameObject close = new GameObject("Close");
            close.transform.SetParent(gui.transform, false);
            close.AddComponent<Text>().text = "Close";
            sharing.closeButton = close.AddComponent<Button>();
            Host.RegisterResource("VideoSharingGUI", gui);
        }
    }
}
