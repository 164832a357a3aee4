/*
 * Sets up the InMobi Android plugin in Awake with the inspector's log level and property id. It
 * also exposes the platform check and the interstitial state names that the other ad components
 * compare against. Optional text fields show the id, the plugin's current interstitial state and
 * the elapsed seconds for debugging.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cyvanix.Dornetro.Advertising {
	[DisallowMultipleComponent]
	public class InMobiController : MonoBehaviour {
		public static readonly string stateACTIVE  = "ACTIVE";
		public static readonly string stateINIT    = "INIT";
		public static readonly string stateLOADING = "LOADING";
		public static readonly string stateREADY   = "READY";
		public static readonly string stateUNKNOWN = "UNKNOWN";

		/// <summary>
		/// True only in an Android player, not in the editor; plugin calls in these components are
		/// guarded by it.
		/// </summary>
		public static bool Available { get { return !Application.isEditor && Application.platform == RuntimePlatform.Android; } }

		[Tooltip("InMobi Property ID")]
		public string AppId = "YOUR_INMOBI_PROPERTY_ID";
		public InMobiLogLevel LogLevel;

		[Header("Debugging UIs")]
		public UnityEngine.UI.Text StateText;
		public UnityEngine.UI.Text TimeText;
		public UnityEngine.UI.Text IdText;

		private float time;

		public void GoToLevel(string levelName) {
			Application.LoadLevel(levelName);
		}

		public void InitializeInMobi() {
			if (Available) {
				InMobiAndroid.setLogLevel(LogLevel);
				InMobiAndroid.init(AppId, (Dictionary<string, string>)null);
			}
		}

		private void Awake() {
			InitializeInMobi();
		}

		private void Start() {
			if (IdText != null) {
				IdText.text = AppId;
			}
		}

		private void Update() {
			if (StateText != null && Available) {
				StateText.text = InMobiAndroid.getInterstitialState();
			}

			// Counts seconds since this component started updating, shown only in TimeText.
			time += Time.deltaTime;
			if (TimeText != null) {
				TimeText.text = string.Format("{0}", time);
			}
		}
	}
}
