/*
 * Starts the SDK as the Player's Main scene does, against an in-process Server whose request log
 * and records the tests read. The tests check provisioning, device sign-up and log-in, restarts,
 * token renewal, directory listings, texts and themes, direct-message dialogs and the loader.
 * StartSdk comes first in every test: it resets Unity, the SDK's statics and its config, puts a
 * server in place as the web handler and builds the scene. Passing the same state folder and
 * server to a later StartSdk keeps stored state across a restart, and Play.Until and Host.Run step
 * frames until the SDK's calls finish.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cyvanix.AppSteroid;
using Cyvanix.AppSteroid.Models;
using Cyvanix.Dornetro;
using Cyvanix.Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Server = AppSteroidServer.Server;

namespace Cyvanix.Tests
{
    // Issue 10: the AppSteroid SDK started as the Player's "Main" scene starts it, against the server stand-in.
    [Collection("Unity")]
    public class AppSteroidTests
    {
        // A fresh Unity, a fresh SDK (its statics outlive a scene) and, unless given, a fresh server; the scene's
        // AppSteroid object is built as in "Main".
        internal static Server StartSdk(string stateFolder = null, Server server = null, Action<FASConfig> settings = null)
        {
            // The state folder holds what survives a restart; a new one is made when none is
            // given.
            Host.Reset(Path.Combine(Program.FindRoot(), "Assets"), stateFolder ?? Play.NewState());
            // Reflection clears the private static instance and the Initialized flag, which would
            // otherwise carry over from the previous test.
            typeof(FAS).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            typeof(FAS).GetProperty("Initialized").SetValue(null, false);
            FASConfig.Instance = null;
            FAS.Host = string.Empty;
            FAS.OfficialUser = null;
            FAS.AppPreference = new AppPreference();
            // Install always makes its own Server; when one is given, it replaces the installed
            // one as the web handler.
            Server installed = AppSteroidScene.Install();
            if (server != null)
            {
                AppSteroid.Util.WebClientRunner.Handler = server;
            }
            if (settings != null)
            {
                // The settings edit the config asset loaded from Resources before Build, so the
                // scene starts with them.
                settings((FASConfig)Resources.Load(FASConfig.fasSettingAssetName));
            }
            AppSteroidScene.Build("Main");
            return server ?? installed;
        }

        [Fact]
        public void SdkProvisionsItsHostAndSignsTheDeviceIn()
        {
            Server server = StartSdk();
            Play.Until(FASUser.IsLoggedIn);

            Assert.Equal(server.ApiHost, FAS.Host);
            Assert.Equal(server.VideoUploadHost, FAS.VideoUploadHost);
            // Query strings are cut off and app-directory GETs are skipped, leaving the first
            // three calls in order: provision, sign up, log in.
            Assert.Equal(new[] { "GET /provisioning", "POST /users", "POST /sessions" }, server.Log.Select(l => l.Split('?')[0]).Where(l => !l.StartsWith("GET /apps")).Take(3));
            Assert.Equal(2, server.Users.Count);
            // The signed-up device user is named Dancer.
            Assert.Equal("Dancer", server.Users[FAS.CurrentUser.Id].Name);
            Assert.NotNull(FASConfig.Instance.regularFont);

            FAS first = FAS.Instance;
            // A second Init keeps the same instance and does not provision again, so the log holds
            // a single GET /provisioning.
            FAS.Init();
            Host.Run(1f, 0.1f);
            Assert.Same(first, FAS.Instance);
            Assert.Single(server.Log, l => l.StartsWith("GET /provisioning"));
        }

        [Fact]
        public void EmptyAppIdLeavesTheSdkUninitialised()
        {
            Server server = StartSdk(settings: s => s.appId = string.Empty);
            Host.Run(2f, 0.1f);

            // With an empty app id there is no instance, no Initialized flag and not one request.
            Assert.Null(FAS.Instance);
            Assert.False(FAS.Initialized);
            Assert.Empty(server.Log);
        }

        [Fact]
        public void RestartLogsInAsTheSignedUpUserUnlessTheAppIdChanged()
        {
            // A real temporary folder is shared by all the starts that follow.
            string state = Directory.CreateTempSubdirectory("appsteroid").FullName;
            Server server = StartSdk(state);
            Play.Until(FASUser.IsLoggedIn);
            string userId = FAS.CurrentUser.Id;
            // The server learns of other-app now, ahead of the restart that switches to it.
            server.Apps.Add(new AppSteroidServer.AppRecord { Id = "other-app", Title = "Other" });

            // ExpiresAt is cleared before each restart so the restart must log in again.
            PlayerPrefs.DeleteKey("ExpiresAt");
            server.Log.Clear();
            // With the same state and the same server, the stored user logs in without a new
            // sign-up.
            StartSdk(state, server);
            Play.Until(FASUser.IsLoggedIn);
            Assert.Equal(userId, FAS.CurrentUser.Id);
            Assert.DoesNotContain("POST /users", server.Log);

            // The stored app id (encrypted with itself) no longer decrypts: the sign-up list is wiped.
            PlayerPrefs.DeleteKey("ExpiresAt");
            StartSdk(state, server, s => s.appId = "other-app");
            Play.Until(FASUser.IsLoggedIn);
            Assert.NotEqual(userId, FAS.CurrentUser.Id);

            // Another server (another host): the session is dropped, and as it does not know the device's user,
            // a new one is signed up.
            Server fresh = StartSdk(state, null, s => s.appId = "other-app");
            fresh.Apps.Add(new AppSteroidServer.AppRecord { Id = "other-app", Title = "Other" });
            Play.Until(FASUser.IsLoggedIn);
            Assert.Equal(new[] { "POST /sessions", "POST /users", "POST /sessions" }, fresh.Log.Where(l => l.StartsWith("POST")));
        }

        [Fact]
        public void LaunchCountAndPlayTimeReachTheServerWithOfficialUserAndPreference()
        {
            Server server = StartSdk();
            // Waits for both the official user and the launch report to reach the server.
            Play.Until(() => FAS.OfficialUser != null && server.Users.Values.Any(u => u.LaunchCount == 1));

            AppSteroidServer.UserRecord user = server.Users[FAS.CurrentUser.Id];
            Assert.Equal(1, user.LaunchCount);
            Assert.InRange(user.LaunchTime, 1, 10);
            Assert.Equal(server.OfficialUser.Id, FAS.OfficialUser.Id);
            // The app preference arrives later, and its default user name is also copied into the
            // config.
            Play.Until(() => FAS.AppPreference.DefaultUserName != null);
            Assert.Equal("Dancer", FAS.AppPreference.DefaultUserName);
            Assert.Equal("Dancer", FASConfig.Instance.defaultUserName);
        }

        // Two launches with no server to report to: the second keeps the first one's play time for the next report.
        [Fact]
        public void PlayTimeOfOfflineLaunchesAddsUp()
        {
            string state = Play.NewState();
            for (int launch = 0; launch < 2; launch++)
            {
                // Each launch reuses the state folder, runs 5 s and then destroys the SDK object.
                StartSdk(state, new Server());
                Host.Run(5f, 0.1f);
                UnityEngine.Object.Destroy(FAS.Instance.gameObject);
                Play.Frames(1);
            }
            // Two launches of 5 s store about 5 + 5 = 10 s, with 0.2 s either way for frame steps.
            Assert.InRange(PlayerPrefs.GetFloat("unrepotedLaunchTime"), 9.8f, 10.2f);
        }

        [Fact]
        public void ExpiredTokenIsRenewedAndTheCallRetried()
        {
            Server server = StartSdk();
            Play.Until(FASUser.IsLoggedIn);
            // An expiry of 0 marks the stored token as already expired.
            PlayerPrefs.SetString("ExpiresAt", "0");
            server.Log.Clear();

            (App app, Error error) = Sdk.Call<App>(cb => FASApps.GetApp(AppSteroidScene.AppId, cb));
            // The call first logs in again and then retries, which makes exactly two requests.
            Assert.Null(error);
            Assert.Equal("Dance and Music", app.Title);
            Assert.Equal(new[] { "POST /sessions", "GET /apps/" + AppSteroidScene.AppId }, server.Log);

            // A refused log-in reports NotLogIn with an empty list.
            PlayerPrefs.SetString("ExpiresAt", "0");
            // With the password changed on the server, the renewal log-in is refused.
            server.Users[FAS.CurrentUser.Id].Password = "changed";
            (IList<App> apps, ListMeta meta, Error refused) = Sdk.List<App>(cb => FASAdvertisement.GetAppList(10, cb));
            // The list comes back empty rather than null, with NotLogIn as the error code.
            Assert.Empty(apps);
            Assert.Equal(Error.ErrorCode.NotLogIn, refused.Code);
        }

        [Fact]
        public void AppDirectoryThreadsVideosAndEventsComeBackParsed()
        {
            Server server = StartSdk();
            server.Apps.Add(new AppSteroidServer.AppRecord { Id = "beat-box", Title = "Beat Box", Genre = "Music", Developer = "Studio Nine" });
            // Two threads, two videos and two events belong to the scene's own app, and one of
            // each to beat-box.
            string[] owners = { AppSteroidScene.AppId, AppSteroidScene.AppId, "beat-box" };
            for (int i = 0; i < owners.Length; i++)
            {
                server.Threads.Add(new AppSteroidServer.ContentRecord { Id = "t" + i, AppId = owners[i], Title = "Thread " + i });
                server.Videos.Add(new AppSteroidServer.ContentRecord { Id = "v" + i, AppId = owners[i], Title = i == 0 ? "Salsa lesson" : "Tango " + i, Url = "https://video/" + i });
                server.Events.Add(new AppSteroidServer.ContentRecord { Id = "e" + i, AppId = owners[i], Title = "Event " + i, Status = i == 0 ? "open" : "closed" });
            }
            Play.Until(FASUser.IsLoggedIn);

            // The advertisement lists show other apps only: Beat Box and its content t2, v2 and
            // e2.
            var apps = Sdk.List<App>(cb => FASAdvertisement.GetAppList(10, cb));
            Assert.Null(apps.Item3);
            App other = Assert.Single(apps.Item1);
            Assert.Equal("Beat Box", other.Title);
            Assert.Equal("Music", other.GameGenres.Single().Name);
            Assert.Equal("Studio Nine", other.GameDeveloper.Name);
            Assert.Equal("t2", Assert.Single(Sdk.List<AppSteroid.Models.Thread>(cb => FASAdvertisement.GetThreadList(10, cb)).Item1).Id);
            Assert.Equal("v2", Assert.Single(Sdk.List<Video>(cb => FASAdvertisement.GetVideoList(10, cb)).Item1).Id);
            Assert.Equal("e2", Assert.Single(Sdk.List<GameEvent>(cb => FASAdvertisement.GetEventList(10, cb)).Item1).Id);

            // The own-app lists return threads t0 and t1 in order, and a video search for Salsa
            // finds v0's URL.
            var threads = Sdk.List<AppSteroid.Models.Thread>(cb => FASApps.GetThreadList(1, null, AppSteroidScene.AppId, cb));
            Assert.Equal(new[] { "Thread 0", "Thread 1" }, threads.Item1.Select(t => t.Title));
            var videos = Sdk.List<Video>(cb => FASApps.GetVideoList(AppSteroidScene.AppId, 1, null, "Salsa", cb));
            Assert.Equal("https://video/0", Assert.Single(videos.Item1).VideoUrl);
            // The own app has events e0 (open) and e1 (closed); asking for page 2 returns the
            // closed one, with TotalCount 2 and CurrentPage 2.
            var events = Sdk.List<GameEvent>(cb => FASApps.GetEventList(2, 1, AppSteroidScene.AppId, cb));
            Assert.Equal(GameEvent.Status.Closed, Assert.Single(events.Item1).EventStatus);
            Assert.Equal(2u, events.Item2.TotalCount);
            Assert.Equal(2u, events.Item2.CurrentPage);

            (App missing, Error error) = Sdk.Call<App>(cb => FASApps.GetApp("no-such-app", cb));
            // An unknown app id yields a null app and a ServerError carrying the 404 status.
            Assert.Null(missing);
            Assert.Equal(Error.ErrorCode.ServerError, error.Code);
            Assert.Equal(404, error.StatusCode);
        }

        [Fact]
        public void TextsAndThemeColours()
        {
            StartSdk();
            FASText.SetUp(SystemLanguage.English);
            Assert.Equal("Microphone access", FASText.Get("MicrophoneNotPermissionTitle"));
            // An unknown text key comes back as the key itself.
            Assert.Equal("NoSuchKey", FASText.Get("NoSuchKey"));

            // The Black theme defines HeaderKey and FootInputToolBg but not FootInputToolOff, and
            // Get reports a missing key by returning false.
            FASTheme.SetUp(FASTheme.Themes.Black);
            Assert.True(FASTheme.Get(FASTheme.ThemeKey.HeaderKey, out Color key));
            Assert.Equal(new Color(0x2C / 255f, 0xC2 / 255f, 0x16 / 255f, 1f), key);
            Assert.True(FASTheme.Get(FASTheme.ThemeKey.FootInputToolBg, out Color lower));
            Assert.Equal(new Color(0xEF / 255f, 0xF8 / 255f, 0xF3 / 255f, 1f), lower);
            Assert.False(FASTheme.Get(FASTheme.ThemeKey.FootInputToolOff, out _));
            // The Default theme has no HeaderKey entry.
            FASTheme.SetUp(FASTheme.Themes.Default);
            Assert.False(FASTheme.Get(FASTheme.ThemeKey.HeaderKey, out _));
        }

        [Fact]
        public void TappedDirectMessageShowsItsDialogOnceAndNotInTheCommunityGui()
        {
            Server server = StartSdk();
            Play.Until(FASUser.IsLoggedIn);

            // Tapping the same message twice still leaves a single dialog under DialogManager.
            FASEvent.TapDirectMessageCreated("{\"id\":\"dm1\",\"subject\":\"Hello\",\"text\":\"Welcome to the floor\"}");
            FASEvent.TapDirectMessageCreated("{\"id\":\"dm1\",\"subject\":\"Hello\",\"text\":\"Welcome to the floor\"}");
            Assert.Equal("Hello", Host.Find("DialogManager/Dialog/Title").GetComponent<Text>().text);
            Assert.Equal("Welcome to the floor", Host.Find("DialogManager/Dialog/Message").GetComponent<Text>().text);
            Assert.Equal(1, Host.Find("DialogManager").transform.childCount);

            // Decide closes the dialog by the next frame.
            Host.Find("DialogManager/Dialog/Decide").GetComponent<Button>().onClick.Invoke();
            Host.Step(0.1f);
            Assert.Null(Host.Find("DialogManager/Dialog"));

            // On iOS the message is fetched by its id first.
            server.DirectMessages.Add(new AppSteroidServer.DirectMessageRecord { Id = "dm3", AppId = AppSteroidScene.AppId, UserId = FAS.CurrentUser.Id, Subject = "Stored", Text = "From the server" });
            // Host.Platform switches the SDK to iOS behaviour for this tap, and it is set back to
            // Android afterwards.
            Host.Platform = RuntimePlatform.IPhonePlayer;
            FASEvent.TapDirectMessageCreated("{\"id\":\"dm3\"}");
            Play.Until(() => Host.Find("DialogManager/Dialog") != null);
            Assert.Equal("From the server", Host.Find("DialogManager/Dialog/Message").GetComponent<Text>().text);
            Host.Find("DialogManager/Dialog/Cancel").GetComponent<Button>().onClick.Invoke();
            Host.Platform = RuntimePlatform.Android;
            Host.Step(0.1f);

            // Once the loader has opened the community GUI, a tapped message opens no dialog.
            Host.Find("AppSteroid").GetComponent<FASLoader>().Go();
            Host.Step(0.1f);
            FASEvent.TapDirectMessageCreated("{\"id\":\"dm2\",\"subject\":\"Again\",\"text\":\"...\"}");
            Assert.Null(Host.Find("DialogManager/Dialog"));
        }

        [Fact]
        public void LoaderOpensTheCommunityGuiWithItsModesAndReturnScene()
        {
            StartSdk();
            Play.Until(FASUser.IsLoggedIn);
            FASLoader loader = Host.Find("AppSteroid").GetComponent<FASLoader>();
            // Leaderboards are turned on and MyProfile off before Go.
            loader.LeaderboardsEnabled = true;
            loader.MyProfileEnabled = false;
            loader.Go();
            Host.Step(0.1f);

            // Go loads the community GUI scene with exactly Forum, Leaderboard and GroupMessage as
            // its modes and Main as the scene to return to. No AppSteroid object is left behind,
            // and the user stays logged in.
            Assert.Equal(FASGui.CyvanixGUISceneName, Application.loadedLevelName);
            Assert.Equal(FASGui.Mode.Forum | FASGui.Mode.Leaderboard | FASGui.Mode.GroupMessage, FASGui.GuiMode);
            Assert.Equal("Main", FASGui.ReturnSceneName);
            Assert.Null(Host.Find("AppSteroid"));
            Assert.True(FASUser.IsLoggedIn());
        }
    }
}
