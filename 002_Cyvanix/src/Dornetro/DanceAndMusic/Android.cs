/*
 * Holds Java class handles for Android's audio MediaStore, Uri and the Unity player. They are
 * created once, in the static constructor, only in an Android player; elsewhere the fields stay
 * null, so callers check Available first.
 */
using UnityEngine;

namespace Cyvanix.Dornetro.DanceAndMusic {
	public static class Android {
		public static readonly AndroidJavaClass UnityPlayer;
		public static readonly AndroidJavaClass Media;
		public static readonly AndroidJavaClass Uri;
		public static readonly AndroidJavaObject EXTERNAL_CONTENT_URI;

		static Android() {
			if (Available) {
				Uri            = new AndroidJavaClass("android.net.Uri");
				Media          = new AndroidJavaClass("android.provider.MediaStore$Audio$Media");
				UnityPlayer    = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				EXTERNAL_CONTENT_URI = Media.GetStatic<AndroidJavaObject>("EXTERNAL_CONTENT_URI");
			}
		}

		public static bool Available { get { return !Application.isEditor && Application.platform == RuntimePlatform.Android; } }
	}
}
