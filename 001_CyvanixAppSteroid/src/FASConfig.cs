/*
 * Holds the SDK settings as a serialized asset whose name, folder and extension are given by the
 * three static strings. FAS reads every value through the static Instance, so it must be assigned
 * before FAS.Init. Init needs a non-empty app id and secret key, replaces an Unknown orientation
 * and unset fonts with defaults, and records the environment so that a later switch clears saved
 * sessions.
 */
using Cyvanix.AppSteroid;
using Cyvanix.AppSteroid.Util;
using UnityEngine;

namespace Cyvanix.AppSteroid
{
    public class FASConfig : ScriptableObject
    {
        public static readonly string fasSettingAssetName = "FASSettings";
        public static readonly string fasSettingPath = "Cyvanix/AppSteroid/Resources";
        public static readonly string fasSettingAssetExtension = ".asset";

        /// <summary>
        /// Every setting the SDK reads goes through this reference.
        /// </summary>
        public static FASConfig Instance;

        [SerializeField]
        public Texture2D appIcon;
        [SerializeField]
        public string appName = string.Empty;
        [SerializeField]
        public string appId = string.Empty;
        /// <summary>
        /// If this or appId is empty, FAS.Init returns without creating the SDK object.
        /// </summary>
        [SerializeField]
        public string secretKey = string.Empty;
        [SerializeField]
        public bool pushNotification;
        /// <summary>
        /// Read in Start and only on iOS and Android players.
        /// </summary>
        [SerializeField]
        public bool registerPushRequestOnStart;
        [SerializeField]
        public string gcmProjectNumber = string.Empty;
        /// <summary>
        /// Passed to Android remote notifications only when this and gcmProjectNumber are both
        /// non-empty.
        /// </summary>
        [SerializeField]
        public string gcmApiKey = string.Empty;
        [SerializeField]
        public bool underAndroidApiLevel15;
        [SerializeField]
        public bool pushVibration;
        /// <summary>
        /// Compared with the Error level, so errors are logged at every setting except None.
        /// </summary>
        [SerializeField]
        public FAS.LogLevels logLevel;
        /// <summary>
        /// Saved in PlayerPrefs by Init; a change between runs deletes the saved token, its expiry
        /// and the sign-up user list.
        /// </summary>
        [SerializeField]
        public FAS.ProvisioningEnvironment environment;
        [SerializeField]
        public bool isProLicence;
        [SerializeField]
        public FAS.ProvisioningEnvironment apnsEnvironment;
        [SerializeField]
        public string backUpApiKey = string.Empty;
        [SerializeField]
        public float unityVersion;
        /// <summary>
        /// When true, every resume triggers a relogin.
        /// </summary>
        [SerializeField]
        public bool reloginOnResume = true;
        [SerializeField]
        public Color androidNotificationSmallIconBackground = new Color(0.5f, 0.5f, 0.5f, 1.0f);
        [SerializeField]
        public bool videoEnable = true;
        [SerializeField]
        public bool officialChat = false;
        /// <summary>
        /// Unknown is replaced at Init by AutoRotation, with all four direction flags turned on.
        /// </summary>
        [SerializeField]
        public ScreenOrientation orientation = ScreenOrientation.AutoRotation;
        [SerializeField]
        public bool portrait = true;
        [SerializeField]
        public bool portraitUpsideDown = true;
        [SerializeField]
        public bool landscapeRight = true;
        [SerializeField]
        public bool landscapeLeft = true;
        /// <summary>
        /// A null font here and below is loaded from Resources during Init.
        /// </summary>
        [SerializeField]
        public Font lightFont;
        [SerializeField]
        public Font regularFont;
        [SerializeField]
        public Font semiboldFont;
        [SerializeField]
        public Font boldFont;
        [SerializeField]
        public Font extraboldFont;
        /// <summary>
        /// Replaced by the server's default user name once the app preference fetch succeeds.
        /// </summary>
        [SerializeField]
        public string defaultUserName = "username";
        [SerializeField]
        public SystemLanguage systemLanguage = SystemLanguage.English;
        [SerializeField]
        public bool autoInitializeVideoRecording = true;
        [SerializeField]
        public FAS.GuiType guiType;
        [SerializeField]
        public int appSteroidBuildNumber = 1;
        [SerializeField]
        public bool videoRecordingWithAudio = true;

    }
}
