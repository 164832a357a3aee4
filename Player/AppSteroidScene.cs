using Cyvanix.AppSteroid;
using Cyvanix.AppSteroid.Util;
using Cyvanix.Dornetro;
using UnityEngine;

namespace Cyvanix.Player
{
    /// <summary>
    /// The AppSteroid part of the "Main" scene, as the Player and the tests start it: the server
    /// stand-in installed as the SDK's HTTP handler with this app registered on it, the settings
    /// asset FASSettings, the SDK's GUI scene (empty: its screens are not in the project), the
    /// VideoSharingGUI resource, and the scene object carrying CyvanixAppSteroid and FASLoader.
    /// </summary>
    public static class AppSteroidScene
    {
        public static readonly string AppId = "cyvanix-dance-and-music";

        /// <summary>
        /// Installs a fresh server, the settings, the GUI scene and the video sharing GUI; call once
        /// per start, before the scene is built.
        /// </summary>
        public static AppSteroidServer.Server Install()
        {
            AppSteroidServer.Server server = new AppSteroidServer.Server();
            server.Apps.Add(new AppSteroidServer.AppRecord { Id = AppId, Title = "Dance and Music", DefaultUserName = "Dancer" });
            WebClientRunner.Handler = server;

            FASConfig settings = ScriptableObject.CreateInstance<FASConfig>();
            settings.appName = "Dance and Music";
            settings.appId = AppId;
            settings.secretKey = "player-secret-key";
            Host.RegisterResource(FASConfig.fasSettingAssetName, settings);
            Host.RegisterScene(FASGui.CyvanixGUISceneName, () => { });
            VideoSharingGUIPrefab.Register();
            return server;
        }

        /// <summary>
        /// The scene object "AppSteroid": it starts the SDK on Awake; its FASLoader opens the
        /// community GUI (Go, e.g. from a button) and comes back to returnScene.
        /// </summary>
        public static GameObject Build(string returnScene)
        {
            GameObject appSteroid = new GameObject("AppSteroid");
            appSteroid.AddComponent<CyvanixAppSteroid>();
            appSteroid.AddComponent<FASLoader>().ReturnScene = returnScene;
            return appSteroid;
        }
    }
}
