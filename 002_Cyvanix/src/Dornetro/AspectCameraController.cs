/*
 * Moves the camera between named framings. Each frame it watches the avatar aspect's current
 * folder, and when the folder object changes it picks the first setting whose keyword groups match
 * that folder's keywords. Switch only records LastSetting, and FixedUpdate then eases the local
 * position and field of view toward it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cyvanix.Dornetro
{
	/// <summary>
	/// One framing. KeywordsGroups holds CSV-encoded keyword lists, and Position and FieldOfView
	/// are the targets the controller eases toward.
	/// </summary>
	[Serializable]
	public class AspectCameraSetting
	{
		public string Name;
		public List<string> KeywordsGroups;
		public Vector3 Position;
		public string SensorBone;
		public Vector3 SensorCenter;
		public float SensorRadius;
		public float FieldOfView = 10;
	}

	[RequireComponent (typeof(UnityEngine.Camera))]
	public class AspectCameraController : MonoBehaviour
	{
		public DornetroAvatarAspect AvatarAspect;
		public bool Logging;
		public List<AspectCameraSetting> Settings;

		public AspectCameraSetting LastSetting { get; protected set; }

		[SerializeField]
		bool followsFolderChanges = true;

		public bool FollowsFolderChanges {
			get { return followsFolderChanges; }
			set { followsFolderChanges = value; }
		}

		public float TransitionSensibility = 0.1f;

		FolderQuery lastFolder;
		UnityEngine.Camera Camera;

		public void Awake ()
		{
			Camera = GetComponent<UnityEngine.Camera> ();
		}

		public void Update ()
		{
			if (followsFolderChanges) {
				DornetroHelper._ (AvatarAspect,
					i => DornetroHelper._ (i.CurrentFolder,
						c => DornetroHelper._ (c.Folder,
							f => {
								// The folder is compared by reference, so the switch runs once per
								// new folder object rather than every frame.
								if (f != lastFolder) {
									lastFolder = f;
									UpdateFolder ();
								}
							})));
			}
		}

		public void FixedUpdate ()
		{
			DornetroHelper._ (
				LastSetting,
				s => {
					// Each fixed step closes a fraction of the remaining gap. With 0.1 and a 0.02
					// s step, r is 0.002, so the camera slows as it nears the target. Clamp01
					// keeps r at 1 or below so the lerp never overshoots.
					var r = Mathf.Clamp01 (TransitionSensibility * Time.fixedDeltaTime);
					Camera.transform.localPosition = Vector3.Lerp (Camera.transform.localPosition, s.Position, r);
					Camera.fieldOfView = Mathf.Lerp (Camera.fieldOfView, s.FieldOfView, r);
				});
		}

		void UpdateFolder ()
		{
			Log ("AspectCameraController / Folder Keywords = {0}", lastFolder.Keywords);
			SwitchByKeywords (lastFolder.Keywords);
		}

		public void SwitchByKeywords (string keywords)
		{
			if (string.IsNullOrEmpty (keywords))
				return;

			var query = CsvHelper.DecodeCsvElements (keywords).ToArray ();
			// Each group is decoded as CSV and tested against the decoded query with
			// Searcher.Contains. The first setting in list order that has any matching group wins.
			DornetroHelper._ (Settings.FirstOrDefault (i => i.KeywordsGroups.Any (g => Searcher.Contains (
				CsvHelper.DecodeCsvElements (g).ToArray (), query))),
				i => Switch (i));
		}

		public void SwitchToFirstSetting ()
		{
			if (Settings.Any ())
				Switch (Settings.FirstOrDefault ());
		}

		public void Switch (AspectCameraSetting setting)
		{
			Log ("ApsectCameraController / Settings = {0}", setting.Name);
			LastSetting = setting;
		}

		void Log (string format, params object[] args)
		{
			if (Logging)
				Debug.LogFormat (format, args);
		}
	}
}
