using Cyvanix.Dornetro.Advertising;
using UnityEngine;

namespace Cyvanix.Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// The ads' part of the "Main" scene ("Ads"): the InMobi SDK with its banner, taken down while
        /// bannerBlocking is up, and the Unity Ads SDK. Fields are set as the inspector would.
        /// </summary>
        public static void BuildAds(RectTransform bannerBlocking)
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
            ads.AddComponent<UnityAdsController>();
            ads.SetActive(true);
        }
    }
}
