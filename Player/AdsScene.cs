using Cyvanix.Dornetro;
using Cyvanix.Dornetro.Advertising;
using UnityEngine;

namespace Cyvanix.Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// The ads' part of the "Main" scene ("Ads"): the InMobi SDK with its banner, taken down while
        /// bannerBlocking is up, and its interstitial that unlocks a locked wardrobe item; under it ("Ads/UnityAds")
        /// the Unity Ads SDK with its own interstitial and reaction. Returns the InMobi reaction, for the wardrobe's
        /// AspectListView.LockedItemReaction. Fields are set as the inspector would.
        /// </summary>
        public static LockedItemReaction BuildAds(RectTransform bannerBlocking)
        {
            var ads = new GameObject("Ads");
            ads.SetActive(false);
            // The banner before its controller, so that going away it takes its banner down while the SDK is there.
            var banner = ads.AddComponent<BannerWithInMobi>();
            var inMobi = ads.AddComponent<InMobiController>();
            banner.InMobiContoller = inMobi;
            banner.CreateBannerOnStart = true;
            banner.DestroyBannerOnDestroy = true;
            banner.BannerRefreshInterval = 60;
            banner.BannerBlockingTransform = bannerBlocking;
            var reaction = ads.AddComponent<DanceAndMusicLockedItemReaction>();

            var unityAds = new GameObject("UnityAds");
            unityAds.transform.SetParent(ads.transform, false);
            unityAds.AddComponent<UnityAdsController>();
            unityAds.AddComponent<ProgressRequest>();
            unityAds.AddComponent<DanceAndMusicLockedItemReactionByUnityAds>();
            ads.SetActive(true);
            return reaction;
        }
    }
}
