/*
 * Holds app-level settings. StoreUrl picks the store link for the running platform: iTunesUrl on
 * iPhone, GooglePlayUrl on Android, and an empty string on any other platform, including the
 * editor.
 */
using UnityEngine;

namespace Cyvanix.AppSteroid.Models
{
	public class AppPreference
	{
		public AppPreference()
		{

		}
		
		public string DefaultUserName { get; set; }
		public string BehaviorOnConflictUserName { get; set; }
		public string StoreUrl {
		get {
				if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer) {
					return this.iTunesUrl;
				}
				if (UnityEngine.Application.platform == RuntimePlatform.Android) {
					return this.GooglePlayUrl;
				}
				return string.Empty;
			}
		}
		
		public string AppShareText { get; set; }
		public string EventShareText { get; set; }
		public string VideoShareText { get; set; }
		public string iTunesUrl { get; set; }
		public string GooglePlayUrl { get; set; }
	}
}
