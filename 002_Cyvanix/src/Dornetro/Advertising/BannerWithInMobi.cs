/*
 * Shows and removes an InMobi banner ad on Android. Inspector flags tie this to Start, OnEnable,
 * OnDisable and OnDestroy, and a watched UI element can also remove it. CreateBanner and
 * DestroyBanner do nothing unless Available holds. BannerShowing records that a banner was
 * created, so DestroyBanner calls the plugin only once per banner.
 */
using UnityEngine;

namespace Cyvanix.Dornetro.Advertising {
	public class BannerWithInMobi : MonoBehaviour {
		public InMobiController InMobiContoller;

		[Header("Banner Settings")]
		public bool CreateBannerOnStart;
		public bool CreateBannerOnEnable;
		public bool DestroyBannerOnDisable;
		public bool DestroyBannerOnDestroy;
		public InMobiAdPosition BannerPosition = InMobiAdPosition.LEFT_CENTER_VERTICAL;
		public InMobiAdSize BannerSize = InMobiAdSize.IM_UNITY_BANNER;
		public int BannerRefreshInterval;
		[Tooltip("A banner will be destroyed when BannerBlockingTransform.gameObject is active.")]
		public RectTransform BannerBlockingTransform;

		private float time;

		public bool BannerShowing { get; protected set; }
		/// <summary>
		/// Needs both the static platform check, which is true only in an Android player, and an
		/// assigned controller, whose AppId CreateBanner passes to the plugin.
		/// </summary>
		public bool Available { get { return InMobiController.Available && InMobiContoller != null; } }
		public bool FirstInterstitialShown { get; protected set; }

		public void GoToLevel(string levelName) {
			Application.LoadLevel(levelName);
		}

		public void CreateBanner() {
			if (!Available) {return;}
			InMobiAndroid.createBanner(BannerPosition, InMobiContoller.AppId, BannerSize, BannerRefreshInterval);
			BannerShowing = true;
		}

		public void DestroyBanner() {
			if (!Available) {return;}
			if (BannerShowing) {
				BannerShowing = false;
				InMobiAndroid.destroyBanner();
			}
		}

		private void OnEnable() {
			if (CreateBannerOnEnable) {
				CreateBanner();
			}
		}
		private void OnDisable() {
			if (DestroyBannerOnDisable) {
				DestroyBanner();
			}
		}
		private void OnDestroy() {
			if (DestroyBannerOnDestroy) {
				DestroyBanner();
			}
		}

		private void Start() {
			if (CreateBannerOnStart) {
				CreateBanner();
			}
		}

		private void Update() {
			// Checked every frame: while the blocking element is active in the hierarchy the
			// banner is torn down, and nothing here creates it again once the element hides.
			if (BannerBlockingTransform != null && BannerBlockingTransform.gameObject.activeInHierarchy) {
				DestroyBanner();
			}
		}
	}
}
