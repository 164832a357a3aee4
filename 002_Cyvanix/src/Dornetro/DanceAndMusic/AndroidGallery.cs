/*
 * Saves PNG bytes as a new image in the Android gallery through the content resolver, then opens
 * the system share chooser for it. SharePngViaGallery calls SaveToGallery, which calls
 * SavePngToURI to insert a MediaStore row and write the bytes into it. The returned content URI
 * then goes into an ACTION_SEND intent. It relies on the sibling AndroidActivity having fetched
 * the activity and resolver, and SharePngViaGallery returns null off Android.
 */
using UnityEngine;

namespace Cyvanix.Dornetro.DanceAndMusic {
	[RequireComponent(typeof(AndroidActivity))]
	public class AndroidGallery : MonoBehaviour {
		public static readonly string ACTION_SEND = "android.intent.action.SEND";
		public static readonly string EXTRA_STREAM = "android.intent.extra.STREAM";
		/// <summary>
		/// Column names of the MediaStore image table that SavePngToURI fills in.
		/// </summary>
		public static readonly string DISPLAY_NAME = "_display_name";
		public static readonly string DESCRIPTION = "description";
		public static readonly string MIME_TYPE = "mime_type";
		public static readonly string TITLE = "title";
		public static readonly string DATE_TAKEN = "datetaken";

		public AndroidActivity AndroidActivity { get; protected set; }

		private AndroidJavaClass Media;
		private AndroidJavaClass Intent;
		private AndroidJavaObject EXTERNAL_CONTENT_URI;

		private void Start() {
			AndroidActivity = GetComponent<AndroidActivity>();

			if (Android.Available) {
				// Uses image media rather than the audio media held in Android.Media.
				Media = new AndroidJavaClass("android.provider.MediaStore$Images$Media");
				EXTERNAL_CONTENT_URI = Media.GetStatic<AndroidJavaObject>("EXTERNAL_CONTENT_URI");
				Intent = new AndroidJavaClass("android.content.Intent");
			}
		}

		public string SharePngViaGallery(byte[] pngData, string fileName, string message) {
			if (!Android.Available) {
				return null;
			}

			var uri = SaveToGallery(pngData, fileName);
			Debug.Log(uri);
			// A null URI means the insert gave no row, so nothing is shared.
			if (uri == null) {
				return null;
			}

			using (var intentObject = new AndroidJavaObject("android.content.Intent", ACTION_SEND, null)) {
				intentObject.Call<AndroidJavaObject>("setType", "image/png");
				intentObject.Call<AndroidJavaObject>("putExtra", EXTRA_STREAM, uri);
				// createChooser wraps the intent so that the user picks the target app, with
				// message as the chooser title.
				AndroidActivity.currentActivity.Call("startActivity", Intent.CallStatic<AndroidJavaObject>("createChooser", intentObject, message));
			}

			// Returns the gallery content URI as text.
			return uri.Call<string>("toString");
		}

		private AndroidJavaObject SaveToGallery(byte[] pngData, string fileName) {
			if (!Android.Available) {
				return null;
			}

			return SavePngToURI(pngData, fileName, "D&M snapshot.png");
		}

		private AndroidJavaObject SavePngToURI(byte[] pngData, string name, string title) {
			if (!Android.Available) {
				return null;
			}

			var resolver = AndroidActivity.contentResolver;
			using (var values = new AndroidJavaObject("android.content.ContentValues")) {
				Debug.Log("adding to ContentValues");
				values.Call("put",      DISPLAY_NAME, name);
				values.Call("put",      DESCRIPTION,  "taken with Android");
				values.Call("put",      MIME_TYPE,    "image/png");
				values.Call("put",      TITLE,        title);
				using (var dateTaken = new AndroidJavaObject("java.util.Date")) {
					// ContentValues.put takes a Long object here, so the milliseconds from
					// Date.getTime are boxed as java.lang.Long.
					using (var dateObj = new AndroidJavaObject("java.lang.Long", dateTaken.Call<long>("getTime"))) {
						values.Call("put", DATE_TAKEN, dateObj);
					}
				}
				// insert creates the gallery row and returns its content URI; openOutputStream on
				// that URI then receives the image bytes.
				var uri = resolver.Call<AndroidJavaObject>("insert", EXTERNAL_CONTENT_URI, values);
				using(var os = resolver.Call<AndroidJavaObject>("openOutputStream", uri)) {
					try {
						os.Call("write", pngData);
					}
					finally {
						// Closed in finally so the stream is released even if the write throws.
						if (os != null) {
							os.Call("close");
						}
					}
				}
				return uri;
			}
		}
	}
}
