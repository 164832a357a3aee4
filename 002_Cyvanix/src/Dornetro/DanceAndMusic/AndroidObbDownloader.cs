/*
 * Startup scene for the Google Play expansion (OBB) file. Outside Android it goes straight to
 * nextScene; on Android it finds the expansion path, loads the main OBB if present, and otherwise
 * shows the download UI. StartDownload fetches the file and polls each frame until it appears,
 * then loads it and the next scene.
 */
using System.Collections;
using UnityEngine;

namespace Cyvanix.Dornetro.DanceAndMusic
{
	public class AndroidObbDownloader : MonoBehaviour
	{
		public string nextScene = "Main";

		public static void GoToScene( string sceneName )
		{
			Application.LoadLevel( sceneName );
		}
		
		public Transform OnlyOnAndroid;
		public Transform ExternalStorageIsNotAvailable;
		public Transform DownloadDescription;
		public Transform StartDownloadButton;
		public Transform DevelopmentMenuButton;
		string expPath;
		string mainPath;
		bool alreadyLogged = false;
		bool downloadStarted = false;

		static void Log( string message ) { Debug.LogFormat( "AndroidObbDownloader: {0}", message ); }
		
		void Start()
		{
			// The notice is shown exactly when the downloader cannot run.
			OnlyOnAndroid._( i => i.gameObject.SetActive( ! Available ));
			DownloadDescription._( i => i.gameObject.SetActive( false ));
			StartDownloadButton._( i => i.gameObject.SetActive( false ));
			ExternalStorageIsNotAvailable._( i => i.gameObject.SetActive( false ));
			DevelopmentMenuButton._( i => i.gameObject.SetActive( Debug.isDebugBuild ));

			if( ! Available ) {
				GoToScene( nextScene );
			}
			else {
				expPath = GooglePlayDownloader.GetExpansionFilePath();
				// A null expansion path means external storage is unavailable.
				ExternalStorageIsNotAvailable._( i => i.gameObject.SetActive( expPath == null ));

				mainPath = GooglePlayDownloader.GetMainOBBPath( expPath );

				// The logging and the first load attempt run only once per component instance.
				if( ! alreadyLogged ) {
					alreadyLogged = true;
					Log( "expPath = " + expPath );
					Log( "Main = " + mainPath );
					if( mainPath != null ) {
						// Cutting off the expansion path gives the file's relative part, e.g.
						// "/x/exp" and "/x/exp/main.obb" give "/main.obb".
						Log( "Main (short) = " + mainPath.Substring( expPath.Length ));
						StartCoroutine( loadLevel() );
					}
					else {
						DownloadDescription._( i => i.gameObject.SetActive( true ));
						StartDownloadButton._( i => i.gameObject.SetActive( true ));
					}
				}
			}
		}

		public bool Available { get {
			return Android.Available && GooglePlayDownloader.RunningOnAndroid();
		}}

		/// <summary>
		/// Does nothing once a main OBB path was found at start.
		/// </summary>
		public void StartDownload()
		{
			if( mainPath == null ){
				StartDownloadButton._( i => i.gameObject.SetActive( false ));
				GooglePlayDownloader.FetchOBB();
				StartCoroutine( loadLevel() );
			}
		}
		
		/// <summary>
		/// The local mainPath hides the field, so the field keeps its value from Start.
		/// downloadStarted ensures only one load runs even if both Start and StartDownload begin
		/// this coroutine.
		/// </summary>
		protected IEnumerator loadLevel() {
			string mainPath;
			
			do {
				yield return new WaitForEndOfFrame();
				mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
				Log("waiting mainPath " + mainPath);
			} while (mainPath == null);
		
			if (!downloadStarted) {
				downloadStarted = true;
				string uri = "file://" + mainPath;
				Log("downloading " + uri);
				// The next scene loads only when the cached load reports no error.
				WWW www = WWW.LoadFromCacheOrDownload (uri, 0);
				yield return www;
				if (www.error != null)
					Log("wwww error " + www.error);
				else
					Application.LoadLevel( nextScene );
			}
		}
	}
}
