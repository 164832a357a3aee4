/*
 * Provides a shared base for interstitial launchers and a Unity Ads implementation of it. The base
 * tracks start and end times, a watched flag and a ProgressRequest indicator, which BeginShow
 * turns on and EndShow turns off. InterstitialUnityAds takes a request in BeginShow and polls in
 * Update until an ad is ready or the timeout passes. It then turns the ShowResult into one bool
 * for the caller.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

namespace Cyvanix.Dornetro.Advertising {
	public abstract class InterstitialAds : MonoBehaviour {
		public float MinimumDurationOfMarkedAsWatched = 5;

		public DateTime StartTime { get; protected set; }
		public DateTime EndTime { get; protected set; }
		protected bool LastShowWatched;
		/// <summary>
		/// Example: a show lasting 7 s reaches the default 5-second minimum, so it counts as
		/// watched even when LastShowWatched is false.
		/// </summary>
		public bool LastShowMarkedAsWatched { get { return LastShowWatched || (EndTime - StartTime).TotalSeconds >= MinimumDurationOfMarkedAsWatched; } }

		public bool Loading { get; protected set; }
		public bool Showing { get; protected set; }
		public ProgressRequest ProgressRequest { get; protected set; }

		protected virtual void Start() {
			ProgressRequest = GetComponent<ProgressRequest>();
		}

        protected virtual void OnDestroy() {
            // Closes any open show when the object goes away, hiding the progress indicator and
            // letting subclasses release their hooks.
            EndShow();
        }

        public virtual void BeginShow(Action<bool> result) {
            // this._ skips the call when ProgressRequest is null.
            this._(ProgressRequest, i => i.Show = true);
        }

		protected virtual void EndShow() {
        	Showing = false;
            this._(ProgressRequest, i => i.Show = false);
        }
    }

	[RequireComponent(typeof(UnityAdsController))]
	public class InterstitialUnityAds : InterstitialAds {
		[Header("Show result conversions")]
		public bool SuccessIfShowFailed;
		public bool SuccessIfShowSkipped;
		[Tooltip("Timeout in seconds")]
		public float Timeout = 20;
		public bool SuccessIfShowFinished = true;
		[Header("Debugging UIs")]
		public UnityEngine.UI.Text TimeText;
		public UnityEngine.UI.Text IdText;

		private Action<bool> result;
		private float time;

		public UnityAdsController Parent { get; protected set; }
		public bool ShowRequested { get; protected set; }
		public bool IsTimeout { get { return DateTime.Now >= StartTime.AddSeconds(Timeout); } }

		private void Awake() {
			Parent = GetComponent<UnityAdsController>();
		}

		public bool SuccessFromShowResult(ShowResult result) {
			switch (result) {
				case ShowResult.Failed:
					return SuccessIfShowFailed;
				case ShowResult.Skipped:
					return SuccessIfShowSkipped;
				case ShowResult.Finished:
					return SuccessIfShowFinished;
			}
			// Any other value is treated like Failed.
			return SuccessIfShowFailed;
		}

		private void HandleShowResult(ShowResult result) {
			EndTime = DateTime.Now;
			LastShowWatched = (result == ShowResult.Finished);
			// Both must hold: the configured conversion and the watched test. A timeout passes
			// Failed only after Timeout seconds (20 by default), which is already past the
			// 5-second minimum, so the caller then gets SuccessIfShowFailed.
			this.result(SuccessFromShowResult(result) && LastShowMarkedAsWatched);
			this.result = null;
			EndShow();
		}

		private void Update() {
			if (IdText != null) {
				IdText.text = Parent.Id;
			}

			if (ShowRequested && !Showing) {
				// An empty ZoneId is passed as null, both for the readiness check and for the
				// show.
				if (Advertisement.isReady(!string.IsNullOrEmpty(Parent.ZoneId) ? Parent.ZoneId : null)) {
					// Cleared before showing so that later frames do not start a second show.
					ShowRequested = false;
					Showing = true;
					Advertisement.Show(!string.IsNullOrEmpty(Parent.ZoneId) ? Parent.ZoneId : null, new ShowOptions {
						pause = true,
						resultCallback = HandleShowResult
					});
				}else if (IsTimeout) {
					ShowRequested = false;
					HandleShowResult(ShowResult.Failed);
				}
			}

			if (Showing) {
				time += Time.deltaTime;
				if (TimeText != null) {
					TimeText.text = time.ToString();
				}
			}
		}

		public override void BeginShow(Action<bool> result) {
			if (result == null) {
				throw new ArgumentNullException("result");
			}
			if (this.result != null) {
				throw new InvalidOperationException("Another request is running.");
			}

			// With no network, the request is dropped: result is neither called nor stored.
			if (!Parent.NetworkReachable) {
				Debug.Log("Network unreachable");
				return;
			}

			// Without ad support the caller is told success at once, and no request is stored.
			if (!Parent.Available) {
				result(true);
			}else {
				Loading = true;
				StartTime = DateTime.Now;
				ShowRequested = true;
				this.result = result;

				base.BeginShow(result);
			}
			// Runs in both branches, so a service that was not initialized at Awake is set up now.
			Parent.EnsureInitialized();
			Debug.LogFormat("Initialized: {0}", Parent.Initialized);
		}
	}
}
