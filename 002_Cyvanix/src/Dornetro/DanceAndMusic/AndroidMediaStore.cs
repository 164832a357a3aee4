/*
 * Reads music tracks from the Android media store through JNI and turns each row into an
 * EmbeddedAudioItem. Callers use GetItems, which queues a request and returns an awaiter; Update
 * starts the queued requests one at a time as coroutines, and each awaiter ends with progress 1
 * and isCompleted set. Content URIs can also be resolved to file paths and loaded as AudioClips.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Cyvanix.Dornetro.DanceAndMusic
{
	[RequireComponent( typeof( AndroidActivity ) )]
	public class AndroidMediaStore : MonoBehaviour
	{
		private static readonly string[] projection = {
			"_data",
			"_id",
			"title",
			"artist",
			"is_music"
		};

		/// <summary>
		/// Rows whose title or artist contains any of these as a case-sensitive substring are left
		/// out of the results.
		/// </summary>
		private static readonly string[] keywords = {
			"sub",
		};

		public AndroidActivity AndroidActivity { get; protected set; }

		void Start()
		{
			AndroidActivity = GetComponent<AndroidActivity>();
		}

		public string GetRealPathFromURI( string uri )
		{
			return GetRealPathFromURI( Android.Uri.CallStatic<AndroidJavaObject>( "parse", uri ) );
		}

		/// <summary>
		/// Returns null when Android is unavailable, the query gives no cursor, or the cursor has
		/// no rows; the cursor is always closed in the finally block.
		/// </summary>
		public string GetRealPathFromURI( AndroidJavaObject contentUri )
		{
			if( !Android.Available ) return null;
			
			AndroidJavaObject cursor = null;
			
			try {
				cursor = AndroidActivity.contentResolver.Call<AndroidJavaObject>( "query", contentUri, null, null, null, null );
				if( cursor == null ) return null;

				var column_index = cursor.Call<int>( "getColumnIndexOrThrow", "_data" );
				// No row gives no path.
				if( !cursor.Call<bool>( "moveToFirst" ) ) return null;
				return cursor.Call<string>( "getString", column_index );
			}
			finally {
				if( cursor != null ) {
					cursor.Call( "close" );
					cursor.Dispose();
				}
			}
		}

		public IEnumerator CoroutineImportAsAudioClip( EmbeddedAudioItem item )
		{
			Debug.Log("Start Import");
			string real = GetRealPathFromURI( item.Uri );

			string uri = "file://" + real;
			WWW www = new WWW( uri );
			yield return www;
			item.clip = www.audioClip;
			www.Dispose();
			Debug.Log("End Import: " + ( (item.clip != null) ? "success" : "failure" ) );
		}

		/// <summary>
		/// Holds the arguments of a GetItems call until Update dequeues it.
		/// </summary>
		private class Request
		{
			public System.Func<IEnumerable<IMediaItem>, IEnumerable<IMediaItem>> postprocess;
			public IMediaPlayer player;
			public StringBuilder log;
			public MediaItemsAwaiter awaiter;
		}
		private readonly Queue<Request> queue = new Queue<Request>();
		/// <summary>
		/// Awaiter of the enumeration now running; null when none is running.
		/// </summary>
		private MediaItemsAwaiter current;

		void Update()
		{
			// A finished request is cleared first so the next one can start in the same frame.
			// ExecuteGetItems returns null for a skipped request, which lets the next queued one
			// start on the following Update.
			if( current != null && current.isCompleted ) {
				current = null;
			}
			if( current == null && queue.Count > 0 ) {
				current = ExecuteGetItems( queue.Dequeue() );
			}
		}

		public IMediaAwaiter<IEnumerable<IMediaItem>> GetItems(
			System.Func<IEnumerable<IMediaItem>, IEnumerable<IMediaItem>> postprocess,
			IMediaPlayer player,
			StringBuilder log = null
		)
		{
			// The same awaiter is returned to the caller and carried in the request, so the
			// coroutine reports into it.
			var awaiter = new MediaItemsAwaiter() { Postprocess = postprocess };

			if( gameObject.activeInHierarchy ) {
				queue.Enqueue( new Request() {
					postprocess = postprocess,
					player = player,
					log = log,
					awaiter = awaiter
				} );
			}
			else {
				// When the object is inactive nothing is queued and the awaiter is completed at
				// once.
				awaiter.progress = 1F;
				awaiter.isCompleted = true;
				Debug.LogFormat( "Skipped enumeration due to GameObject '{0}' is inactive.", gameObject );
			}
			return awaiter;
		}

		private MediaItemsAwaiter ExecuteGetItems( Request request )
		{
			// If the object went inactive or Android became unavailable after queuing, the request
			// completes with an empty result instead of running.
			if( gameObject.activeInHierarchy && Android.Available ) {
				StartCoroutine( CoroutineGetItems( request.awaiter, request.player, request.log ) );
				return request.awaiter;
			}
			else {
				request.awaiter.result = Enumerable.Empty<IMediaItem>();
				request.awaiter.progress = 1F;
				request.awaiter.isCompleted = true;
				Debug.LogFormat( "Skipped enumeration due to GameObject '{0}' is inactive or API is unavilable.", gameObject );
				return null;
			}
		}

		/// <summary>
		/// Yields once per row, so a large library spreads over many frames. The outer finally
		/// marks the awaiter complete even when a Java call throws.
		/// </summary>
		public IEnumerator CoroutineGetItems( MediaItemsAwaiter awaiter, IMediaPlayer player, StringBuilder log = null )
		{
			try {
				AndroidJavaObject cursor = null;
				try {
					cursor = AndroidActivity.contentResolver.Call<AndroidJavaObject>( "query",
						Android.Uri.CallStatic<AndroidJavaObject>( "parse", "content://media/external/audio/media" ),
						projection,
						"is_music = 1",
						null,
						"title"
					);

					// getColumnIndexOrThrow throws if a column is missing, which ends the
					// coroutine through the finally blocks.
					var column_data = cursor.Call<int>( "getColumnIndexOrThrow", "_data" );
					var column_id = cursor.Call<int>( "getColumnIndexOrThrow", "_id" );
					var column_title = cursor.Call<int>( "getColumnIndexOrThrow", "title" );
					var column_artist = cursor.Call<int>( "getColumnIndexOrThrow", "artist" );

					var items = new List<IMediaItem>();

					if( cursor.Call<bool>( "moveToFirst" ) ) {
						do {
							var data = cursor.Call<string>( "getString", column_data );
							var title = cursor.Call<string>( "getString", column_title );
							var id = cursor.Call<string>( "getString", column_id );
							var artist = cursor.Call<string>( "getString", column_artist );

							bool keywordMatch = keywords.Any( i => title.IndexOf( i ) >= 0 || artist.IndexOf( i ) >= 0 );
							if( !keywordMatch ) {
								// The item URI is built from the row id, and data keeps the file
								// path column.
								var item = new EmbeddedAudioItem() {
									title = title,
									uri = "content://media/external/audio/media/" + id,
									data = data,
								};
								item.Player = player;
								items.Add( item );
							}
							
							// Progress is the zero-based row position over the row count, so row 4
							// of 10 reports 0.4; the loop stops early when the player's Cancel
							// flag is set.
							awaiter.progress = (float)cursor.Call<int>( "getPosition" ) / cursor.Call<int>( "getCount" );
							yield return null;
						} while( cursor.Call<bool>( "moveToNext" ) && ( player == null || player.Cancel == false ) );
					}

					// On cancellation the rows gathered so far still become the result.
					awaiter.result = items;

					// Postprocess runs on the whole gathered list, after the rows are read.
					if( awaiter.Postprocess != null ) {
						awaiter.result = awaiter.Postprocess( awaiter.result );
					}
				}
				finally {
					if( cursor != null ) {
						cursor.Call( "close" );
						cursor.Dispose();
					}
				}
			}
			finally {
				awaiter.progress = 1F;
				awaiter.isCompleted = true;
			}
		}
	}
}
