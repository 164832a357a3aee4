/*
 * Boots and keeps alive the SDK's single hidden game object, which owns the HTTP runner and API
 * client that the static wrapper classes call through Instance. Init checks the saved version, app
 * id and environment in PlayerPrefs, fills in missing config defaults and creates the object,
 * whose Awake builds the client and whose Start requests provisioning hosts. Initialized turns
 * true only when provisioning succeeds. The coroutines started in Start wait on that flag or on
 * login before they fetch app preferences, the official user, push registration and launch
 * statistics. A failed request retries by starting a fresh coroutine after a fixed delay.
 */
using System;
using System.Collections;
using Cyvanix.AppSteroid.Models;
using Cyvanix.AppSteroid.Services;
using Cyvanix.AppSteroid.Util;
using UnityEngine;

/// <summary>
/// FAS.
/// </summary>
namespace Cyvanix.AppSteroid
{
    /// <summary>
    /// FAS.
    /// </summary>
    public class FAS : MonoBehaviour
    {
        /// <summary>
        /// FAS Version.
        /// </summary>
        public static readonly string Version = "1.0.10";
        /// <summary>
        /// FAS Version.
        /// </summary>
        public static readonly float VersionNum = 1.0f;

        /// <summary>
        /// Https scheme.
        /// </summary>
        public static readonly string SchemeHttps = "https";

        /// <summary>
        /// AppSteroid server host.
        /// </summary>
        public static string Host = string.Empty;
        /// <summary>
        /// Video upload host.
        /// </summary>
        public static string VideoUploadHost = string.Empty;
        /// <summary>
        /// Request header field accept.
        /// </summary>
        public static readonly string RequestHeaderFieldAccept = "Accept";
        /// <summary>
        /// Header accept media type.
        /// </summary>
        public static readonly string HeaderAcceptMediaType = "application/vnd.cyvanix-v1+json";
        /// <summary>
        /// Header application id.
        /// </summary>
        public static readonly string HeaderApplicationId = "X-Cyvanix-Application-Id";
        /// <summary>
        /// Header device identifier.
        /// </summary>
        public static readonly string HeaderDeviceId = "X-Cyvanix-Device-Id";
        /// <summary>
        /// The header device platform.
        /// </summary>
        public static readonly string HeaderDevicePlatform = "X-Cyvanix-Device-Platform";
        /// <summary>
        /// The header device model.
        /// </summary>
        public static readonly string HeaderDeviceModel = "X-Cyvanix-Device-Model-Name";
        /// <summary>
        /// Header session token.
        /// </summary>
        public static readonly string HeaderSessionToken = "X-Cyvanix-Session-Token";
        /// <summary>
        /// Header signature.
        /// </summary>
        public static readonly string HeaderSignature = "X-Cyvanix-Signature";
        /// <summary>
        /// Header SDK version.
        /// </summary>
        public static readonly string HeaderSDKVersion = "X-Cyvanix-SDK-Version";
        /// <summary>
        /// Header content type.
        /// </summary>
        public static readonly string HeaderContentType = "Content-Type";
        /// <summary>
        /// Platform name ios.
        /// </summary>
        public static readonly string PlatformIOS = "Unity-iOS";
        /// <summary>
        /// Platform name android.
        /// </summary>
        public static readonly string PlatformAndroid = "Unity-Android";
        /// <summary>
        /// Default page number.
        /// </summary>
        public static readonly uint DefaultPageNumber = 1;

        /// <summary>
        /// Provisioning endpoint.
        /// </summary>
        public static readonly string ProvisioningEndPoint = "https://provisioning.cyvanix.example/";

        /// <summary>
        /// Null until GetOfficialUserCoroutine gets a successful reply after login; a later failure
        /// leaves the previous value in place.
        /// </summary>
        public static User OfficialUser;

        /// <summary>
        /// Starts as an empty preference and is replaced whole when GetAppPreference succeeds, so
        /// readers see defaults until then.
        /// </summary>
        public static AppPreference AppPreference = new AppPreference();

        /// <summary>
        /// Set by Initialize, which returns early once it is set, so Init creates only one SDK
        /// object.
        /// </summary>
        private static FAS instance;

        /// <summary>
        /// Built in Awake, so it exists as soon as the AddComponent call in Initialize returns.
        /// </summary>
        protected FASClient client;

        protected User currentUser;

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static FAS Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Gets the WWW runner.
        /// </summary>
        /// <value>The WWW runner.</value>
        public WWWRunner WWWRunner { get; protected set; }

        /// <summary>
        /// Gets the client.
        /// </summary>
        /// <value>The client.</value>
        public FASClient Client
        {
            get
            {
                return client;
            }
        }

        /// <summary>
        /// Gets the current user.
        /// </summary>
        /// <value>The current user.</value>
        public static User CurrentUser
        {
            get
            {
                // Reads through the instance, so Init must already have created the SDK object;
                // before that instance is null and this access throws.
                return instance.Client.User;
            }
            set
            {
                instance.client.User = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is initialized.
        /// </summary>
        /// <value><c>true</c> if initialized; otherwise, <c>false</c>.</value>
        public static bool Initialized { get; protected set; }
        /// <summary>
        /// Holds the most recent provisioning failure and is written each time the GetProvisioning
        /// request fails.
        /// </summary>
        public static Error initializeError;

        /// <summary>
        /// GUI type.
        /// </summary>
        /// <Version1 : Ver 1.0>
        /// <Legacy : Ver 0.x(legacy)>
        public enum GuiType
        {
            /// <summary>
            /// Version 1.0.
            /// </summary>
            Version1,
            /// <summary>
            /// Legacy version (Ver 0.x).
            /// </summary>
            Legacy
        }

        /// <summary>
        /// Log levels.
        /// </summary>
        /// <Verbose : Display all message.></param>
        /// <Warning : Display error and warnig message.></param>
        /// <Error : Display only error.></param>
        /// <None : Display none.></param>
        public enum LogLevels
        {
            /// <summary>
            /// Verbose.
            /// </summary>
            Verbose,
            /// <summary>
            /// Warning.
            /// </summary>
            Warning,
            /// <summary>
            /// Error.
            /// </summary>
            Error,
            /// <summary>
            /// None.
            /// </summary>
            None
        }

        /// <summary>
        /// Target unity version.
        /// </summary>
        /// <UNITY_4 : Build for Unity Ver 4.x.></param>
        /// <UNITY_5 : Build for Unity Ver 5.x.></param>
        public enum BuildUnityVersion
        {
            /// <summary>
            /// Unity 4.
            /// </summary>
            UNITY_4,
            /// <summary>
            /// Unity 5.
            /// </summary>
            UNITY_5
        }

        /// <summary>
        /// Provisioning environment.
        /// </summary>
        /// <Production : Use production environment.></param>
        /// <Development : Use development environment.></param>
        public enum ProvisioningEnvironment
        {
            /// <summary>
            /// Production.
            /// </summary>
            Production,
            /// <summary>
            /// Development.
            /// </summary>
            Development
        }

        /// <summary>
        /// The locale.
        /// </summary>
        public string locale = Locale.DefaultLocale;

        /// <summary>
        /// GetProvisioning retry interval
        /// </summary>
        public float GetProvisioningRetryInterval = 5.0f;

        /// <summary>
        /// Runs inside the AddComponent call in Initialize, before Init continues. Keeping the
        /// object across scene loads and hiding it lets the client and runner outlive scene
        /// changes.
        /// </summary>
        void Awake()
        {
            DontDestroyOnLoad(this);
            gameObject.hideFlags = HideFlags.HideAndDontSave;
            WWWRunner = new WWWRunner(this);
            client = new FASClient(this);
            new GameObject("MemoryWarningReciever").AddComponent<MemoryWarningReciever>();

            // Compares the locale with the one saved on the last run. Any difference, including
            // the first run when nothing is saved, clears the access token and cache before the
            // new locale is stored.
            locale = Locale.GetBCP47();
            if (locale != PlayerPrefs.GetString("FASLocale", string.Empty))
            {
                UserService.ClearAccessTokenAndCache();
                PlayerPrefs.SetString("FASLocale", locale);
            }
        }

        /// <summary>
        /// Initialized turns true only after provisioning succeeds, so a second call to Init before
        /// then repeats the PlayerPrefs checks below; Initialize still creates the object only
        /// once.
        /// </summary>
        public static void Init()
        {
            if (Initialized)
            {
                return;
            }
            // Runs before the key check, so a version change clears the text cache even when the
            // app id or secret key is missing.
            ValidateVersion();

            // Without both an app id and a secret key nothing is created: Instance stays null and
            // the wrapper classes cannot be used.
            if (string.IsNullOrEmpty(FASConfig.Instance.appId) || string.IsNullOrEmpty(FASConfig.Instance.secretKey))
            {
                return;
            }

            // An Unknown orientation becomes AutoRotation with all four directions allowed.
            if (FASConfig.Instance.orientation == ScreenOrientation.Unknown)
            {
                FASConfig.Instance.orientation = ScreenOrientation.AutoRotation;
                FASConfig.Instance.portrait = FASConfig.Instance.portraitUpsideDown = FASConfig.Instance.landscapeLeft = FASConfig.Instance.landscapeRight = true;
            }

            // Each font left unset in the config is loaded from Resources by a fixed path; a font
            // that is already assigned is kept.
            if (FASConfig.Instance.lightFont == null)
            {
                FASConfig.Instance.lightFont = (Font)Resources.Load("Fonts/Koruri-Light");
            }

            if (FASConfig.Instance.regularFont == null)
            {
                FASConfig.Instance.regularFont = (Font)Resources.Load("Fonts/Koruri-Regular");
            }

            if (FASConfig.Instance.semiboldFont == null)
            {
                FASConfig.Instance.semiboldFont = (Font)Resources.Load("Fonts/Koruri-Semibold");
            }

            if (FASConfig.Instance.boldFont == null)
            {
                FASConfig.Instance.boldFont = (Font)Resources.Load("Fonts/Koruri-Bold");
            }

            if (FASConfig.Instance.extraboldFont == null)
            {
                FASConfig.Instance.extraboldFont = (Font)Resources.Load("Fonts/Koruri-Extrabold");
            }

            // The push ids are passed on only when both are non-empty.
            if (!string.IsNullOrEmpty(FASConfig.Instance.gcmProjectNumber) && !string.IsNullOrEmpty(FASConfig.Instance.gcmApiKey))
            {
                RemoteNotificationAndroid.SetIdAndApiKey(FASConfig.Instance.gcmProjectNumber, FASConfig.Instance.gcmApiKey);
            }

            // Must come before the environment check below, which writes
            // Instance.environmentChanged and needs a non-null instance.
            Initialize();

            // UUID check
            string uuid = PlayerPrefs.GetString("AppSteroidUUID", string.Empty);
            // The saved value is the app id encrypted with itself as the key. If decrypting it
            // with the current app id does not give that id back, the app counts as changed: the
            // sign-up user list and the local key-value store are deleted and a new value is
            // saved. A first run only saves the value.
            if (!string.IsNullOrEmpty(uuid))
            {
                string result = Cipher.Decrypt(uuid, FASConfig.Instance.appId);
                if (result != FASConfig.Instance.appId)
                {
                    UserService.DeleteSignUpUserList();
                    KeyValueDataStorageService.DeleteLocalDB();
                    PlayerPrefs.SetString("AppSteroidUUID", Cipher.Encrypt(FASConfig.Instance.appId, FASConfig.Instance.appId));
                }
            }
            else
            {
                PlayerPrefs.SetString("AppSteroidUUID", Cipher.Encrypt(FASConfig.Instance.appId, FASConfig.Instance.appId));
            }


            string currentEnv = PlayerPrefs.GetString("FASEnvironment", string.Empty);

            // A first run counts as an environment change and only records the environment.
            if (string.IsNullOrEmpty(currentEnv))
            {
                Instance.environmentChanged = true;
                PlayerPrefs.SetString("FASEnvironment", FASConfig.Instance.environment.ToString());
            }
            else 
            {
                // Switching between Production and Development deletes the sign-up user list, the
                // saved access token and its expiry, and the text cache, then records the new
                // environment.
                if (currentEnv != FASConfig.Instance.environment.ToString())
                {
                    Instance.environmentChanged = true;

                    UserService.DeleteSignUpUserList();
                    PlayerPrefs.DeleteKey("AccessToken");
                    PlayerPrefs.DeleteKey("ExpiresAt");
                    TextCache.Clear();

                    PlayerPrefs.SetString("FASEnvironment", FASConfig.Instance.environment.ToString());
                }
            }
        }

        /// <summary>
        /// Compares the saved string with Version exactly. For example, a saved 1.0.9 against
        /// 1.0.10 clears the text cache and saves 1.0.10, and the empty value of a first run also
        /// differs, so the cache is cleared then too.
        /// </summary>
        private static void ValidateVersion()
        {
            string version = PlayerPrefs.GetString("FASVersion", string.Empty);
            if (version != Version)
            {
                TextCache.Clear();
                PlayerPrefs.SetString("FASVersion", Version);
            }
        }

        /// <summary>
        /// Returns build target unity version.
        /// </summary>
        /// <returns>The build target unity version.</returns>
        public static BuildUnityVersion BuildFor()
        {
            // There is no branch, so this always returns UNITY_5.
            return BuildUnityVersion.UNITY_5;
        }

        /// <summary>
        /// Gets the uuid.
        /// </summary>
        /// <value>The uuid.</value>
        public string Uuid
        {
            get
            {
                // Returns the configured app id, the same value the UUID check in Init encrypts.
                return FASConfig.Instance.appId;
            }
        }

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        static void Initialize()
        {
            if (instance != null)
            {
                return;
            }

            // AddComponent runs Awake at once on this active object, so the client and WWWRunner
            // are ready when Initialize returns; Start runs later, before the object's first
            // Update.
            var container = new GameObject("FAS");
            instance = container.AddComponent<FAS>();
        }

        void Start()
        {
            // Provisioning is requested first because it is the only step that sets Host and
            // Initialized.
            GetProvisioning();
            // Picks up play time that OnDestroy saved on an earlier run and that was not yet
            // reported.
            unreportedLaunchTime = PlayerPrefs.GetFloat("unrepotedLaunchTime", 0.0f);
            // Push registration and launch statistics run only on iOS and Android players. The
            // launch is counted here, and the stats go out one second later once a user is logged
            // in.
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
            {
                if (FASConfig.Instance.registerPushRequestOnStart)
                {
                    StartCoroutine(this.PushRegisterCoroutine(0));
                }
                launchCount++;
                StartCoroutine(this.SendPlayerStats(1));
            }

            // These two coroutines run on every platform.
            StartCoroutine(this.GetOfficialUserCoroutine(0));
            StartCoroutine(this.GetAppPreference(0));
        }

        /// <summary>
        /// Unlike the other coroutines, this one waits for provisioning rather than for login.
        /// </summary>
        IEnumerator GetAppPreference(float waitTime)
        {
            if (waitTime > 0.0f)
            {
                yield return new WaitForSeconds(waitTime);
            }

            while (!Initialized)
            {
                // Yielding a plain value waits one frame, so this checks Initialized once per
                // frame.
                yield return 1;
            }

            FASUtility.GetAppPreference(FASConfig.Instance.appId, (AppPreference appPreference, Models.Error error) =>
            {
                if (error != null)
                {
                    // A failure starts a new coroutine that retries after 3 seconds with no limit,
                    // and this one ends.
                    StartCoroutine(this.GetAppPreference(3));
                }
                else
                {
                    AppPreference = appPreference;
                    // Success also replaces the configured default user name with the server's
                    // value.
                    FASConfig.Instance.defaultUserName = appPreference.DefaultUserName;
                }
            });
        }

        IEnumerator PushRegisterCoroutine(float waitTime)
        {
            if (waitTime > 0.0f)
            {
                yield return new WaitForSeconds(waitTime);
            }

            // Polls once per frame and keeps polling for as long as no user is logged in.
            while (!FASUser.IsLoggedIn())
            {
                yield return 1;
            }
            FASNotification.RegisterRemoteNotification((Models.Error e) =>
            {
                if (e != null)
                {
                    // LogLevels run Verbose, Warning, Error, None, so this logs at every setting
                    // except None.
                    if (FASConfig.Instance.logLevel <= FAS.LogLevels.Error)
                    {
                        Debug.LogError(e.ToString());
                    }

                    // Retries every 10 seconds until registration succeeds; success does nothing
                    // further.
                    StartCoroutine(this.PushRegisterCoroutine(10f));
                }
            });
        }

        IEnumerator GetOfficialUserCoroutine(float waitTime)
        {
            if (waitTime > 0.0f)
            {
                yield return new WaitForSeconds(waitTime);
            }

            while (!FASUser.IsLoggedIn())
            {
                yield return 1;
            }

            FASUser.GetOfficialUser((User user, Models.Error error) =>
            {
                if (error != null)
                {
                    if (FASConfig.Instance.logLevel <= FAS.LogLevels.Error)
                    {
                        Debug.LogError(error.ToString());
                    }

                    // Retries after 5 seconds, and OfficialUser keeps its previous value
                    // meanwhile.
                    StartCoroutine(this.GetOfficialUserCoroutine(5f));
                }
                else
                {
                    OfficialUser = user;
                }
            });
        }

        void OnEnable()
        {
            // Subscribing here and unsubscribing in OnDisable keeps the static event from calling
            // a disabled or destroyed object.
            FASEvent.OnTapDirectMessageCreated += OnTapDirectMessageCreated;
        }

        void OnDisable()
        {
            FASEvent.OnTapDirectMessageCreated -= OnTapDirectMessageCreated;
        }

        IEnumerator RetryGetProvisioning()
        {
            // Waits the configured interval, 5 seconds by default, then asks again; the number of
            // retries is unbounded.
            yield return new WaitForSeconds(GetProvisioningRetryInterval);
            GetProvisioning();
        }

        void GetProvisioning()
        {
            // On failure, Initialized stays false, so the coroutines waiting on it keep waiting
            // until a retry succeeds.
            FASUtility.GetProvisioning(FASConfig.Instance.appId, FASConfig.Instance.environment, (string apiHost, string sipHost, string videoUploadHost, Error error) =>
            {
                if (error != null)
                {
                    initializeError = error;
                    if (FASConfig.Instance.logLevel <= FAS.LogLevels.Error)
                    {
                        Debug.LogError("Error GetProvisioning and Retry : " + error.ToString());
                    }
                    StartCoroutine(this.RetryGetProvisioning());
                }
                else
                {
                    Host = apiHost;
                    VideoUploadHost = videoUploadHost;
                    // Setting Initialized releases GetAppPreference and makes any later Init call
                    // return at once.
                    Initialized = true;

                    // If the API host differs from the last saved one, the user is logged out and
                    // the new host is saved, so a session is not carried over to a different host.
                    string latest = FASUtility.LoadLatestApiHost();
                    if (latest != apiHost)
                    {
                        FASUser.LogOut();
                        FASUtility.SaveLatestApiHost(apiHost);
                    }
                }
            });
        }

        IEnumerator SendPlayerStats(float waitTime)
        {
            if (waitTime > 0.0f)
            {
                yield return new WaitForSeconds(waitTime);
            }

            while (!FASUser.IsLoggedIn())
            {
                yield return 1;
            }

            // Waits one more frame after login before it asks for the account.
            yield return 1;

            FASUser.GetAccount((User user, Models.Error error) =>
            {
                if (error != null)
                {
                    Debug.LogError(error.ToString());
                    StartCoroutine(this.SendPlayerStats(10));
                }
                else
                {
                    // Play time since the last successful report is the seconds since
                    // launchBaseTime plus the time saved from earlier runs. For example, a base of
                    // 0, Time.time 125.7 and 30.2 unreported give 155.9, which the uint cast below
                    // truncates to 155.
                    float deltaTime = Time.time - launchBaseTime + unreportedLaunchTime;

                    // Clamped at zero so the uint cast always gets a non-negative value.
                    if (deltaTime < 0)
                    {
                        deltaTime = 0;
                    }

                    // Sends totals made of the server's values plus the local increments, so the
                    // server receives absolute counts.
                    FASUser.SendStats(user.LaunchCount + launchCount, user.LaunchTime + (uint)deltaTime, (User _user, Models.Error _error) =>
                    {
                        if (_error == null)
                        {
                            // The counters reset only after the server accepts the stats. A failed
                            // send keeps them, so the retry 10 seconds later still includes them.
                            launchBaseTime = Time.time;
                            launchCount = 0;
                            unreportedLaunchTime = 0;
                            PlayerPrefs.SetFloat("unrepotedLaunchTime", 0f);
                        }
                        else
                        {
                            Debug.LogError(_error.ToString());
                            StartCoroutine(this.SendPlayerStats(10));
                        }
                    });
                }
            });
        }

        void OnDestroy()
        {
            // Saves the unreported play time for the next Start. It is zeroed only by a successful
            // send, not here.
            PlayerPrefs.SetFloat("unrepotedLaunchTime", Time.time - launchBaseTime + unreportedLaunchTime);
        }

        /// <summary>
        /// Time.time of the last successful stats report; 0 means counting starts at the beginning
        /// of play.
        /// </summary>
        float launchBaseTime;
        /// <summary>
        /// Launches and resumes that have not yet been reported.
        /// </summary>
        uint launchCount;

        float unreportedLaunchTime;

        /// <summary>
        /// Set by Init on a first run or when the environment differs from the saved one; nothing
        /// shown here resets it.
        /// </summary>
        public bool environmentChanged = false;

        /// <summary>
        /// Frame in which a pause event was last handled, or -1 before any.
        /// </summary>
        int applicationPauseProcFrameCount = -1;

        void OnApplicationPause(bool paused)
        {
            // Ignores a second pause callback in the same frame and any callback during frame 0.
            if (applicationPauseProcFrameCount == Time.frameCount || Time.frameCount == 0)
            {
                return;
            }

            applicationPauseProcFrameCount = Time.frameCount;

            // Only resume is handled; a pause does nothing beyond recording the frame.
            if (!paused) ///Resume
            {
                if (FASConfig.Instance.reloginOnResume)
                {
                    // The relogin result is ignored.
                    FASUser.RelogIn((Models.Error e) =>
                    {
                        return;
                    });
                }

                // A resume counts as a launch and starts another stats send.
                launchCount++;
                StartCoroutine(this.SendPlayerStats(1));
            }
        }

        /// <summary>
        /// Id of the last message shown; a repeated notification for the same id is skipped.
        /// </summary>
        static string shownDirectMessageId = string.Empty;

        void OnTapDirectMessageCreated(DirectMessage dm)
        {
            // No dialog is shown while the SDK's own GUI scene is loaded.
            if (Application.loadedLevelName == FASGui.CyvanixGUISceneName)
            {
                return;
            }

            if (shownDirectMessageId == dm.Id)
            {
                return;
            }

            // The id is recorded before the platform check, so on other platforms the message
            // counts as shown without any dialog.
            shownDirectMessageId = dm.Id;

            // On iOS the message is fetched by id and shown only if the fetch succeeds; a failed
            // fetch still leaves the id recorded.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                FASDirectMessage.GetDirectMessage(dm.Id, (DirectMessage _dm, Models.Error _error) => {
                    if (_error == null)
                    {
                        DialogManager.Instance.SetLabel("OK", "OK", "OK");
                        DialogManager.Instance.ShowSubmitDialog(_dm.Subject, _dm.Text, (bool del) =>
                        {
                            return;
                        });
                    }
                });
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                // Android shows the subject and text carried by the event itself.
                DialogManager.Instance.SetLabel("OK", "OK", "OK");
                DialogManager.Instance.ShowSubmitDialog(dm.Subject, dm.Text, (bool del) =>
                {
                    return;
                });
            }
        }
    }
}
