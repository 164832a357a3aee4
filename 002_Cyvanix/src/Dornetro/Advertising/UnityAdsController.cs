/*
 * Initializes the Unity Ads service with the game id of the platform the app runs on. It reports
 * whether ads are supported, initialized and reachable over the network. Awake does the setup, and
 * EnsureInitialized reruns it later if the service is supported but not yet initialized.
 */
using UnityEngine;
using UnityEngine.Advertisements;

namespace Cyvanix.Dornetro.Advertising {
	[DisallowMultipleComponent]
	public class UnityAdsController : MonoBehaviour {
		public bool TestModeEnabled = true;
		public string AndroidAppId = "YOUR_UNITY_ADS_ANDROID_GAME_ID";
		public string IOSAppId = "YOUR_UNITY_ADS_IOS_GAME_ID";
		public string ZoneId = string.Empty;
		public bool AllowPrecache = true;

		public string Id {
			get {
				// The game ID of the platform the app runs on.
				return Application.platform == RuntimePlatform.IPhonePlayer ? IOSAppId : AndroidAppId;
			}
		}

		private void Awake() {
			if (Available) {
				Advertisement.allowPrecache = AllowPrecache;
				Advertisement.Initialize(Id, TestModeEnabled);
			}else {
				Debug.Log("Platform not supported");
			}
		}

		public bool Available {
			get {
				return Advertisement.isSupported;
			}
		}

		public void EnsureInitialized() {
			if (Available && !Advertisement.isInitialized) {
				Awake();
			}
		}

		public bool Initialized {
			get {
				if (!Available) {
					return false;
				}

				return Advertisement.isInitialized;
			}
		}

		/// <summary>
		/// Only tells whether some network path exists, not whether the ad service answers.
		/// </summary>
		public bool NetworkReachable { get { return Application.internetReachability != NetworkReachability.NotReachable; } }
	}
}
