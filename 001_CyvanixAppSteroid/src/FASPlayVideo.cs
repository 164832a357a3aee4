/*
 * Drives gameplay video capture and the sharing screen shown afterward. InitializeRecording
 * creates a hidden, persistent GameObject carrying this component, whose Awake keeps a single
 * instance, and then initializes MovieMaker. StartRecording and StopRecording run FASVideo and
 * keep the file name it reports in latestVideoFileName. The Show...SharingGUI methods pick a GUI
 * mode, optionally store an end callback, check that the video file exists, and then instantiate
 * the VideoSharingGUI prefab. All settings live in static fields, so every caller shares them and
 * they persist between recordings.
 */
using System;
using System.IO;
using UnityEngine;
using Cyvanix.AppSteroid.Util;
using JsonString = System.String;

using Cyvanix.AppSteroid;
using Cyvanix.AppSteroid.Models;
using Cyvanix.AppSteroid.Services;

namespace Cyvanix.AppSteroid
{
    public class FASPlayVideo : MonoBehaviour
    {
        #region Constants

        /// <summary>
        /// Name of the GameObject that InitializeRecording creates to host this component.
        /// </summary>
        public static readonly string callbackGameObjectName = "FASPlayVideoHandleCallbackGameObject";

        /// <summary>
        /// 録画の最大時間
        /// </summary>
        static readonly float RecordingMaxTime = 30; //s

        #endregion

        #region Member Variables 

        /// <summary>
        /// Awake sets this to the first component that wakes. InitializeRecording creates a host
        /// object only while it is still null.
        /// </summary>
        static FASPlayVideo instance = null;

        /// <summary>
        /// Path that FASVideo reports through the start and stop callbacks. It is null until then,
        /// and GetLatestRecordedVideoPath turns that into an empty string.
        /// </summary>
        static string latestVideoFileName = null;

        /// <summary>
        /// GUI終了時に呼ばれるコールバック
        /// </summary>
        static Action guiEndCallback = null;
        /// <summary>
        /// RequestRecordPermissionResultCallback reads this and then clears it, so each stored
        /// delegate runs at most once.
        /// </summary>
        Action<bool> requestRecordPermissionResult;

        #endregion

        #region Properties

        /// <summary>
        /// Passed to FASVideo.StartRecording on every start; only SetCopyToCameraRoll changes it.
        /// </summary>
        static bool copyToCameraRoll = false;
        /// <summary>
        /// Current limit in seconds. SetMaxRecordingSecondsLength keeps it at or below
        /// RecordingMaxTime.
        /// </summary>
        static float recordingMaxTime = RecordingMaxTime;

        /// <summary>
        /// VideoGUI装飾を切り替える
        /// </summary>
        public enum VideoShareGuiMode{
            WithLegacyGUI,
            WithUGUI
        }
        /// <summary>
        /// 使用するVideoGUI装飾のタイプ
        /// </summary>
        public static VideoShareGuiMode videoShareGuiMode=VideoShareGuiMode.WithLegacyGUI;

        /// <summary>
        /// 動画撮影終了後にControllerシーンを剥がす
        /// </summary>
        public static bool sceneTransition = true;

        /// <summary>
        /// 録画許可状態
        /// </summary>
        static bool recordingAllowed = false;

        #endregion

        #region Public Method

        /// <summary>
        /// 動画撮影する時間を設定する
        /// </summary>
        /// <param name="sec"></param>
        public static void SetMaxRecordingSecondsLength(float sec) 
        {
            // Clamps to the 30-second cap: 45 becomes 30, while 10 stays 10. Only the upper bound
            // is applied, so zero or negative values are stored as given.
            recordingMaxTime = Mathf.Min(RecordingMaxTime, sec);
        }

        /// <summary>
        /// カメラロールへ動画を保存するか
        /// </summary>
        /// <param name="copyToCameraRoll"></param>
        public static void SetCopyToCameraRoll(bool copyToCameraRoll)
        {
            // Qualified with the class name because the parameter shadows the static field.
            FASPlayVideo.copyToCameraRoll = copyToCameraRoll;
        }

        /// <summary>
        /// 最後に撮影した動画のパスを返す
        /// </summary>
        /// <returns></returns>
        public static string GetLatestRecordedVideoPath()
        {
            // Returns string.Empty rather than null when nothing was recorded or the file is gone,
            // because File.Exists is false for a null path as well as a missing file.
            return LatestVideoExists() ? latestVideoFileName : string.Empty;
        }

        /// <summary>
        /// 現在の動画録画可能時間を返す
        /// </summary>
        /// <returns></returns>
        public static float GetMaxRecordingSecondsLength() {
            return recordingMaxTime;
        }

        /// <summary>
        /// 動画録画の初期化
        /// </summary>
        /// <param name="withAudio"></param>
        /// <returns></returns>
        public static bool InitializeRecording(bool withAudio = true)
        {
            // Only the first call creates the host object. Awake on the new component then sets
            // instance, so later calls skip this block.
            if (instance == null)
            {
                var go = new GameObject(callbackGameObjectName);
                go.AddComponent<FASPlayVideo>();
                  // HideAndDontSave keeps the host out of the hierarchy and out of saved scenes,
                  // and it is not destroyed when a new scene loads.
                  go.hideFlags = HideFlags.HideAndDontSave;
            }

            // A status of 1 counts as permission already granted; any other value asks for
            // permission and caches the answer in recordingAllowed.
            if (GetMicroPhoneAccessPermissionStatus() == 1)
            {
                // 許可を得ている
            }
            else
            {
                RequestRecordPermission((bool allowed) =>
                {
                    recordingAllowed = allowed;
                });
            }

            // The result is whatever MovieMaker.Init reports, regardless of the permission step
            // above.
            return MovieMaker.Init(withAudio);
        }

        /// <summary>
        /// 動画録画の再初期化
        /// </summary>
        public static void ReinitializeRecording()
        {
            // Re-runs MovieMaker setup without creating the host object or checking permission.
            MovieMaker.Reinit();
        }

        /// <summary>
        /// 動画録画開始
        /// </summary>
        /// <returns></returns>
        public static bool StartRecording()
        {
            // Recording proceeds if permission was cached as granted or the status check returns
            // 1. Otherwise a dialog explains why, and false is returned.
            if (recordingAllowed || GetMicroPhoneAccessPermissionStatus() == 1)
            {
                // マイク使用許可o
                var recordingMaxLength = Mathf.Min(RecordingMaxTime - 0.1f, recordingMaxTime);
                // The length is capped a tenth of a second under the hard limit: at the default 30
                // seconds FASVideo gets 29.9, while a limit of 10 stays 10.
                return FASVideo.StartRecording(copyToCameraRoll, recordingMaxLength
                    , (string videoFileName) =>
                    {
                        // Replaces the previous path whenever FASVideo invokes this callback with
                        // a file name.
                        latestVideoFileName = videoFileName;
                    });
            }
            else
            {
                // マイク使用許可x
                DialogManager.Instance.SetLabel(FASText.Get("Close"), FASText.Get("Close"), FASText.Get("Close"));
                // All three dialog labels are the Close text, and %AppName in the message is
                // replaced by the configured app name; the dialog's callback does nothing.
                DialogManager.Instance.ShowSubmitDialog(FASText.Get("MicrophoneNotPermissionTitle")
                    , FASText.Get("MicrophoneNotPermissionMsg").Replace("%AppName", FASConfig.Instance.appName)
                    , (bool del) =>
                    {
                    });
                return false;
            }
        }

        /// <summary>
        /// 動画録画中かどうか
        /// </summary>
        /// <returns></returns>
        public static bool IsRecording()
        {
            return FASVideo.isRecording;
        }

        /// <summary>
        /// 動画録画終了
        /// </summary>
        public static void StopRecording()
        {
            // Stopping while not recording does nothing, so latestVideoFileName is left unchanged.
            if (FASVideo.isRecording)
            {
                FASVideo.StopRecording(
                    (string videoFileName) =>
                    {
                        latestVideoFileName = videoFileName;
                    }
                );
            }
        }

        /// <summary>
        /// 最後に撮影した動画が実在するかどうか
        /// </summary>
        /// <returns></returns>
        public static bool LatestVideoExists()
        {
            // False before any recording, since File.Exists returns false for a null path.
            return File.Exists(latestVideoFileName);
        }

        /// <summary>
        /// 最後に撮影した動画 録画後のGUI表示 ページ指定（旧GUI利用）
        /// </summary>
        /// <param name="returnSceneName"></param>
        public static bool ShowLatestVideoSharingGUI(string returnSceneName)
        {
            // Each of these overloads sets the static GUI mode before showing, so the mode chosen
            // by the most recent call stays in effect.
            videoShareGuiMode = VideoShareGuiMode.WithLegacyGUI;
            return ShowVideoSharingGUI(latestVideoFileName, returnSceneName);
        }

        /// <summary>
        /// 最後に撮影した動画 録画後のGUI表示 ページ指定（uGUI利用）
        /// </summary>
        /// <param name="returnSceneName"></param>
        public static bool ShowLatestVideoSharingGUIWithUGUI(string returnSceneName)
        {
            videoShareGuiMode = VideoShareGuiMode.WithUGUI;
            return ShowVideoSharingGUI(latestVideoFileName, returnSceneName);
        }

        /// <summary>
        /// 最後に撮影した動画 録画後のGUI表示 ページ指定（uGUI利用）
        /// </summary>
        /// <param name="returnSceneName"></param>
        public static bool ShowLatestVideoSharingGUIWithUGUI(string returnSceneName, bool sceneTransition)
        {
            videoShareGuiMode = VideoShareGuiMode.WithUGUI;
            // Passes sceneTransition through, whereas the two-argument ShowVideoSharingGUI used by
            // other overloads forces it to true.
            return ShowVideoSharingGUI(latestVideoFileName, returnSceneName, sceneTransition);
        }

        /// <summary>
        /// 最後に撮影した動画　動画GUIの最後に呼ばれるコールバック指定 (uGUI利用) (おまけ コールバック)
        /// </summary>
        /// <param name="returnSceneName"></param>
        /// <param name="guiEndCallback"></param>
        public static bool ShowLatestVideoSharingGUIWithUGUI(string returnSceneName, Action guiEndCallback, bool sceneTransition)
        {
            // The end callback is stored before the file checks, so it still runs when the video
            // is missing and the GUI is never shown.
            FASPlayVideo.guiEndCallback = guiEndCallback;
            videoShareGuiMode = VideoShareGuiMode.WithUGUI;
            return ShowVideoSharingGUI(latestVideoFileName, returnSceneName, sceneTransition);
        }

        /// <summary>
        /// 最後に撮影した動画 録画後のGUI表示 ページ指定（旧GUI利用）
        /// </summary>
        /// <param name="returnSceneName"></param>
        public static bool ShowLatestVideoSharingGUIWithLegacyGUI(string returnSceneName)
        {
            videoShareGuiMode = VideoShareGuiMode.WithLegacyGUI;
            return ShowVideoSharingGUI(latestVideoFileName, returnSceneName);
        }

        /// <summary>
        /// 任意の動画を指定しての動画GUI表示 ページ指定
        /// </summary>
        /// <param name="videoFilePath"></param>
        /// <param name="returnSceneName"></param>
        public static bool ShowVideoSharingGUI(string videoFilePath, string returnSceneName)
        {
            // Defaults sceneTransition to true, overwriting any value set earlier.
            return ShowVideoSharingGUI(videoFilePath, returnSceneName, true);
        }

        /// <summary>
        /// 任意の動画を指定しての動画GUI表示 ページ指定
        /// </summary>
        /// <param name="videoFilePath"></param>
        /// <param name="returnSceneName"></param>
        public static bool ShowVideoSharingGUI(string videoFilePath, string returnSceneName, bool sceneTransition)
        {
            // Both early exits run and clear any pending end callback before returning false, so
            // the caller's flow continues even though no GUI appears.
            if (string.IsNullOrEmpty(videoFilePath))
            {
                //指定された動画pathが存在しない時はGUIを表示しない
                GuiEndCallback();
                return false;
            }
            if (!File.Exists(videoFilePath))
            {
                //指定された動画pathが存在しない時はGUIを表示しない
                GuiEndCallback();
                return false;
            }

            //録画後のGUIシーンを読み込むか選択
            FASPlayVideo.sceneTransition = sceneTransition;

            // Stores the path and return scene in shared static state before the prefab is
            // instantiated.
            FASVideo.SetSharingGuiVideoFilePath(videoFilePath);
            FASGui.ReturnSceneName = returnSceneName;
            // Loads the VideoSharingGUI prefab from Resources and instantiates a new copy on every
            // successful call.
            GameObject.Instantiate(Resources.Load("VideoSharingGUI"));

            return true;
        }

        /// <summary>
        /// 最後に撮影した動画　動画GUIの最後に呼ばれるコールバック指定　(おまけ コールバック)
        /// </summary>
        /// <param name="returnSceneName"></param>
        /// <param name="guiEndCallback"></param>
        public static bool ShowLatestVideoSharingGUI(string returnSceneName, Action guiEndCallback)
        {
            // Unlike the legacy and uGUI variants, this leaves videoShareGuiMode as it was.
            FASPlayVideo.guiEndCallback = guiEndCallback;
            return ShowVideoSharingGUI(latestVideoFileName, returnSceneName, true);
        }

        /// <summary>
        /// 最後に撮影した動画　動画GUIの最後に呼ばれるコールバック指定　(おまけ コールバック)
        /// </summary>
        /// <param name="returnSceneName"></param>
        /// <param name="guiEndCallback"></param>
        public static bool ShowLatestVideoSharingGUI(string returnSceneName, Action guiEndCallback, bool sceneTransition)
        {
            FASPlayVideo.guiEndCallback = guiEndCallback;
            return ShowVideoSharingGUI(latestVideoFileName, returnSceneName, sceneTransition);
        }

        /// <summary>
        /// GUI終了コールバックが設定されていたら呼び出す。
        /// 呼び出すと中身は消える。
        /// </summary>
        public static void GuiEndCallback()
        {
            // The field is cleared after the call, so each registered callback runs at most once;
            // when none is set, nothing happens.
            if (guiEndCallback != null)
            {
                guiEndCallback();
                guiEndCallback = null;
            }
        }

        #endregion

        #region Private Method

        void Awake()
        {
            // Keeps a single component: any later one destroys its own GameObject.
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                GameObject.Destroy(gameObject);
            }
        }

        /// <summary>
        /// Invokes the given delegate at once with true, synchronously, without storing it.
        /// </summary>
        public static void RequestRecordPermission(Action<bool> requestRecordPermissionResult)
        {
            requestRecordPermissionResult(true);
        }

        /// <summary>
        /// Returns 1, the value that InitializeRecording and StartRecording treat as granted.
        /// </summary>
        public static int GetMicroPhoneAccessPermissionStatus()
        {
            return 1;
        }

        public void RequestRecordPermissionResultCallback(string result)
        {
            bool isGranted = false;
            // bool.TryParse accepts true or false in any letter case; any other text, including
            // null, is reported as false.
            if (requestRecordPermissionResult != null
                && bool.TryParse(result, out isGranted))
            {
                requestRecordPermissionResult(isGranted);
            }
            else if (requestRecordPermissionResult != null)
            {
                requestRecordPermissionResult(false);
            }

            // Cleared whether or not a delegate was set, so a repeated result string is ignored.
            requestRecordPermissionResult = null;
        }

        #endregion
    }
}
