/*
 * Defines two small scene components. One wipes all PlayerPrefs and can load a named level at
 * start. The other passes itself to a ScreenOrientationController while it is enabled and when
 * PortraitOnly changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Cyvanix.Dornetro
{
	public class ResetPlayerPrefs : MonoBehaviour
	{
		public bool ResetOnStart = true;
		public bool GoNextOnStart;
		public string ObbDownloaderLevel;
		public string NextLevel;

		public void Start ()
		{
			if (ResetOnStart)
				Reset ();
			if (GoNextOnStart)
				GoToNext ();
		}

		public void Reset ()
		{
			PlayerPrefs.DeleteAll ();
			PlayerPrefs.Save ();
		}

		public void GoToNext ()
		{
			// An empty level name leaves the current scene loaded.
			if (!string.IsNullOrEmpty (NextLevel))
				Application.LoadLevel (NextLevel);
		}

		public void GoToObbDownloader ()
		{
			if (!string.IsNullOrEmpty (ObbDownloaderLevel))
				Application.LoadLevel (ObbDownloaderLevel);
		}
	}

	public class ScreenOrientationRequest : MonoBehaviour
	{
		public ScreenOrientationController Controller;
		public bool portraitOnly = true;
		public bool PortraitOnly {
			get { return portraitOnly; }
			set { 
				portraitOnly = value;
				// Sends the request again so the controller gets the new PortraitOnly value at
				// once.
				DornetroHelper._ (Controller, (i) => i.Set (this));
			}
		}

		void OnEnable ()
		{
			DornetroHelper._ (Controller, (i) => i.Set (this));
		}

		void OnDisable ()
		{
			DornetroHelper._ (Controller, (i) => i.Reset (this));
		}
	}
}
