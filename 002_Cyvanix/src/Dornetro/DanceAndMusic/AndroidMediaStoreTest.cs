/*
 * Test screen for the media store: it lists the enumerated tracks as prefab buttons and plays a
 * chosen item either through Unity's AudioSource, loaded from its file path, or through a native
 * android.media.MediaPlayer. Refresh rebuilds the list, and the log filled during enumeration is
 * shown in the text field.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Cyvanix.Dornetro.DanceAndMusic
{
	[RequireComponent( typeof( AndroidMediaStore ) )]
	public class AndroidMediaStoreTest : MonoBehaviour
	{
		private AndroidMediaStore AndroidMediaStore;

		public Text Text;
		public AudioSource AudioSource;
		public RectTransform ItemPrefab;
		public RectTransform View;

		AndroidJavaObject androidMediaPlayer;

		readonly List<RectTransform> List = new List<RectTransform>();
		
		void Start()
		{
			AndroidMediaStore = GetComponent<AndroidMediaStore>();
			Refresh();
		}

		public void Clear()
		{
			foreach( var i in List ) {
				Destroy( i.gameObject );
			}
			List.Clear();
		}

		public void Refresh()
		{
			StartCoroutine( CoroutineRefresh() );
		}

		IEnumerator CoroutineRefresh()
		{
			// Earlier buttons are destroyed first so repeated refreshes do not stack entries.
			Clear();

			var log = new StringBuilder();
			// GetItems only queues the request, so the result is read once the enumeration has
			// completed.
			var awaiter = AndroidMediaStore.GetItems( null, null, log );
			while( !awaiter.IsCompleted ) {
				yield return null;
			}
			
			foreach( var i in awaiter.GetResult() ) {
				var item = Instantiate( ItemPrefab );
				item.SetParent( View );
				// The scale is reset to one after parenting, because SetParent keeps world scale
				// by default and the view's scale could distort the item.
				item.localScale = Vector3.one;
				
				var button = item.GetComponent<PlaylistItemButton>();
				button.Item = i;
				button.Caption.Item = i;
				button.Refresh();
				List.Add( item );
			}

			Text.text = log.ToString();
		}

		IEnumerator StartPlay( EmbeddedAudioItem item )
		{
			AudioSource.Stop();
			
			string real = AndroidMediaStore.GetRealPathFromURI(
				Android.Uri.CallStatic<AndroidJavaObject>( "parse", item.Uri ) );

			string uri = "file://" + real;
			Text.text = string.Format( "Play by Unity: {0} / {1}", item.Title, uri );
			WWW www = new WWW( uri );
			yield return www;
			AudioSource.clip = www.audioClip;
			www.Dispose();
			AudioSource.Play();
		}
		public void PlayByUnity( EmbeddedAudioItem item )
		{
			StartCoroutine( StartPlay( item ));
		}

		public void Play( EmbeddedAudioItem item )
		{
			if( item == null ) {
				Text.text = "item is null.";
				return;
			}

			Text.text = string.Format( "Play by Android: {0} / {1}", item.Title, item.Uri );
			// One native player is created lazily and reused for every later Play call.
			if (androidMediaPlayer == null) {
				androidMediaPlayer = new AndroidJavaObject("android.media.MediaPlayer");
			}
			// Errors from stop or reset are logged and ignored so the new data source is still
			// set.
			try {
				androidMediaPlayer.Call("stop");
				androidMediaPlayer.Call("reset");
			}
			catch (System.Exception e) {
				Debug.LogException(e);
			}
			androidMediaPlayer.Call("setAudioStreamType", 3); //STREAM_MUSIC
			androidMediaPlayer.Call("setDataSource", item.data);

			// prepare is the synchronous call and blocks until the file is ready to start.
			androidMediaPlayer.Call("prepare");
			androidMediaPlayer.Call("start");
		}
	}
}
