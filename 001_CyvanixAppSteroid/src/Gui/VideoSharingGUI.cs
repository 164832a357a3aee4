using UnityEngine;
using UnityEngine.UI;

namespace Cyvanix.AppSteroid.Gui
{
    /// <summary>
    /// The video sharing screen FASPlayVideo puts up (the "VideoSharingGUI" resource), in its
    /// plainest form: it shows the video FASVideo was given; its close button ends the screen, runs
    /// the GUI end callback and, with a scene transition, loads the return scene.
    /// </summary>
    public class VideoSharingGUI : MonoBehaviour
    {
        public Text videoFilePathText;
        public Button closeButton;

        void Start()
        {
            videoFilePathText.text = FASVideo.SharingGuiVideoFilePath;
            closeButton.onClick.AddListener(Close);
        }

        public void Close()
        {
            Destroy(gameObject);
            FASPlayVideo.GuiEndCallback();
            if (FASPlayVideo.sceneTransition && !string.IsNullOrEmpty(FASGui.ReturnSceneName))
            {
                Application.LoadLevel(FASGui.ReturnSceneName);
            }
        }
    }
}
