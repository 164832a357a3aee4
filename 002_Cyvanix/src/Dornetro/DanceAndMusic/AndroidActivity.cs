/*
 * Fetches the current Unity activity and its content resolver in Start on Android for other
 * components to use; elsewhere they stay null.
 */
using UnityEngine;

namespace Cyvanix.Dornetro.DanceAndMusic {
	public class AndroidActivity : MonoBehaviour {
		public AndroidJavaObject currentActivity;
		public AndroidJavaObject contentResolver;
		public AndroidJavaObject cursor;

		private void Start() {
			if (Android.Available) {
				currentActivity = Android.UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
				contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
			}
		}
	}
}
