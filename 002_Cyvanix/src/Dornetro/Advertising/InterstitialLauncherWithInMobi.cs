/*
 * Runs one InMobi interstitial request at a time and reports, through a bool callback, whether the
 * ad counts as watched. BeginShow stores the callback and subscribes to the plugin's static
 * events, and Update shows the ad once the plugin reports READY. A failure, a dismissal or leaving
 * the app each reports a result, and EndShow then unsubscribes. Off Android the callback gets true
 * at once and nothing is stored.
 */
using System;
using UnityEngine;

namespace Cyvanix.Dornetro.Advertising {
	[RequireComponent(typeof(InMobiController), typeof(ProgressRequest))]
	public class InterstitialLauncherWithInMobi : InterstitialAds {
		public InMobiController Parent { get; protected set; }
		public IMErrorCode? LastError { get; protected set; }

		private Action<bool> result;

		protected override void Start() {
			base.Start();
			Parent = GetComponent<InMobiController>();
		}

		public override void BeginShow(Action<bool> result) {
			if (result == null) {
				throw new ArgumentNullException("result");
			}
			// A stored callback means a request is still open; it is cleared only after a failure,
			// dismissal or leave event.
			if (this.result != null) {
				throw new InvalidOperationException("Another request is running.");
			}

			if (!InMobiController.Available) {
				result(true);
				return;
			}

			Loading = true;
			StartTime = DateTime.Now;
			LastShowWatched = false;
			this.result = result;
			InMobiAndroidManager.onInterstitialLoadedEvent += onInterstitialLoadedEvent;
			InMobiAndroidManager.onInterstitialFailedEvent += onInterstitialFailedEvent;
			InMobiAndroidManager.onDismissInterstitialScreenEvent += onDismissInterstitialScreenEvent;
			InMobiAndroidManager.onLeaveApplicationEvent += onLeaveApplicationEvent;

			// An ad that is already loaded skips both loading and the progress indicator; Update
			// then sees Loading together with READY and shows it.
			if (InMobiAndroid.getInterstitialState() == InMobiController.stateREADY) {
				return;
			}

			base.BeginShow(result);
			InMobiAndroid.loadInterstitial(Parent.AppId);
		}

		private void onInterstitialLoadedEvent() {
			// Restarts the clock at load time, so waiting for the ad does not count toward the
			// watched duration.
			StartTime = DateTime.Now;
		}

		private void onInterstitialFailedEvent(IMErrorCode error) {
			Loading = false;
			LastShowWatched = false;
			EndTime = DateTime.Now;
			LastError = error;
			// The callback is copied first because EndShow sets result to null while
			// unsubscribing.
			var callback = result;
			EndShow();
			callback(false);
			result = null;
		}

		private void onDismissInterstitialScreenEvent() {
			EndTime = DateTime.Now;
			LastError = null;
			var callback = result;
			EndShow();
			// Example: with the default 5-second minimum, an ad dismissed 3 s after loading
			// reports false, and one dismissed after 6 s reports true.
			callback(LastShowMarkedAsWatched);
			result = null;
		}

		private void onLeaveApplicationEvent() {
			// Leaving the app counts as watched, whatever the duration.
			LastShowWatched = true;
			EndTime = DateTime.Now;
			LastError = null;
			var callback = result;
			EndShow();
			callback(LastShowMarkedAsWatched);
			result = null;
		}

		protected override void EndShow() {
			base.EndShow();
			if (result != null && InMobiController.Available) {
				result = null;
				InMobiAndroidManager.onInterstitialLoadedEvent -= onInterstitialLoadedEvent;
				InMobiAndroidManager.onInterstitialFailedEvent -= onInterstitialFailedEvent;
				InMobiAndroidManager.onDismissInterstitialScreenEvent -= onDismissInterstitialScreenEvent;
				InMobiAndroidManager.onLeaveApplicationEvent -= onLeaveApplicationEvent;
			}
		}

		private void Update() {
			if (InMobiController.Available && Loading && !Showing && InMobiAndroid.getInterstitialState() == InMobiController.stateREADY) {
				Loading = false;
				Showing = true;
				InMobiAndroid.showInterstitial();
			}
		}
	}
}
