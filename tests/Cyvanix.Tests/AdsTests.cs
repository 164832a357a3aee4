using System.IO;
using System.Linq;
using Cyvanix.Dornetro;
using Cyvanix.Dornetro.Advertising;
using Cyvanix.Player;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

namespace Cyvanix.Tests
{
    // The ads of the "Main" scene, built by the Player's Scenes.BuildAds, over the InMobi and Unity Ads stand-ins.
    [Collection("Unity")]
    public class AdsTests
    {
        static void Start(RuntimePlatform platform = RuntimePlatform.Android)
        {
            Host.Reset(Path.Combine(Program.FindRoot(), "Assets"), Play.NewState());
            Host.Platform = platform;
            InMobiAndroid.Reset();
            Advertisement.Reset();
        }

        // Both ad SDKs start in Awake, each with the id of the platform the app runs on.
        [Fact]
        public void AdSdksStartInAwake()
        {
            Start();
            var blocking = new GameObject("Blocking", typeof(RectTransform));
            Scenes.BuildAds((RectTransform)blocking.transform);
            var ads = Host.Find("Ads");
            Assert.Equal(ads.GetComponent<InMobiController>().AppId, InMobiAndroid.AppId);
            Assert.True(Advertisement.isInitialized);
            Assert.Equal(Host.Find("Ads/UnityAds").GetComponent<UnityAdsController>().AndroidAppId, Advertisement.GameId);

            Start(RuntimePlatform.IPhonePlayer);
            Scenes.BuildAds(null);
            Assert.Null(InMobiAndroid.AppId);
            Assert.Equal(Host.Find("Ads/UnityAds").GetComponent<UnityAdsController>().IOSAppId, Advertisement.GameId);
        }

        // The banner shows from the start, is taken down while its blocking panel is up, and when the scene goes.
        [Fact]
        public void BannerShowsHidesAndGoes()
        {
            Start();
            var blocking = new GameObject("Blocking", typeof(RectTransform));
            blocking.SetActive(false);
            Scenes.BuildAds((RectTransform)blocking.transform);
            Host.Step(1f / 30);
            Assert.True(InMobiAndroid.BannerShowing);
            blocking.SetActive(true);
            Host.Step(1f / 30);
            Assert.False(InMobiAndroid.BannerShowing);

            blocking.SetActive(false);
            var banner = Host.Find("Ads").GetComponent<BannerWithInMobi>();
            banner.CreateBanner();
            Assert.True(InMobiAndroid.BannerShowing);
            Object.Destroy(banner.gameObject);
            Host.Step(1f / 30);
            Assert.False(InMobiAndroid.BannerShowing);
        }

        // A locked wardrobe item opens an interstitial: the item is unlocked when the user went through the InMobi
        // ad or the Unity ad finished, and stays locked when the ad failed, was closed at once or was skipped.
        [Fact]
        public void LockedItemIsUnlockedByAnAd()
        {
            Start();
            AvatarParts avatar = null;
            LockedItemReaction inMobi = null;
            Play.Scene(Play.NewState(), canvas =>
            {
                avatar = Scenes.BuildAvatar(canvas);
                inMobi = Scenes.BuildAds(null);
                avatar.ListView.LockedItemReaction = inMobi;
            });
            Play.Frames(1);
            Play.Tap(Host.Find("Canvas/GenderSelector/Selector/Male"));
            foreach (var name in new[] { "Home", "Hair" }) Play.Tap(Play.Button(avatar, name).gameObject);
            var launcher = inMobi.GetComponent<InterstitialLauncherWithInMobi>();

            InMobiAndroid.LoadError = IMErrorCode.NO_FILL;
            Play.Tap(Play.Button(avatar, "Male Long Hair").gameObject);
            Assert.True(Play.Button(avatar, "Male Long Hair").Locked);
            Assert.Equal(IMErrorCode.NO_FILL, launcher.LastError);
            Assert.False(launcher.Loading);

            InMobiAndroid.LoadError = null;
            Play.Tap(Play.Button(avatar, "Male Long Hair").gameObject);
            Assert.Equal(1, InMobiAndroid.InterstitialsShown);
            Assert.True(Play.Button(avatar, "Male Long Hair").Locked);

            InMobiAndroid.LeaveApplicationOnShow = true;
            Play.Tap(Play.Button(avatar, "Male Long Hair").gameObject);
            Assert.Equal(2, InMobiAndroid.InterstitialsShown);
            Assert.False(Play.Button(avatar, "Male Long Hair").Locked);

            // The next ad, closed at once, does not count as the earlier one's leaving.
            InMobiAndroid.LeaveApplicationOnShow = false;
            Play.Tap(Host.Find("Canvas/Wardrobe/Expanded/Back"));
            Play.Tap(Play.Button(avatar, "Options").gameObject);
            Play.Tap(Play.Button(avatar, "Glasses").gameObject);
            Assert.Equal(3, InMobiAndroid.InterstitialsShown);
            Assert.True(Play.Button(avatar, "Glasses").Locked);

            avatar.ListView.LockedItemReaction = Host.Find("Ads/UnityAds").GetComponent<DanceAndMusicLockedItemReactionByUnityAds>();
            var glasses = Play.Button(avatar, "Glasses");
            Assert.True(glasses.Locked);
            Advertisement.NextResult = ShowResult.Skipped;
            Play.Tap(glasses.gameObject);
            Assert.Equal(1, Advertisement.Shown);
            Assert.True(Play.Button(avatar, "Glasses").Locked);
            Advertisement.NextResult = ShowResult.Finished;
            Play.Tap(Play.Button(avatar, "Glasses").gameObject);
            Assert.False(Play.Button(avatar, "Glasses").Locked);
        }
    }
}
