/*
 * Switches a player UI between its maximized and minimized panel sets based on pointer idling.
 * Idle detection is enabled only while the media player is Playing, and detector and player events
 * are subscribed in OnEnable and removed in OnDisable. Start fetches the detector and applies the
 * player's current state once.
 */
using UnityEngine;

namespace Cyvanix.Dornetro
{
	[RequireComponent( typeof( PointerIdlingDetector ))]
	public class AutoUISwitcher : MonoBehaviour
	{
		public UniversalMediaPlayer MediaPlayer;
		public Transform MaximizedPanel;
		public Transform MinimizedPanel;
		public Transform MaximizeButton;
		public Transform MinimizeButton;
		public Transform OptionalMaximizedTransform;
		public bool MinimizeOnEnterIdle = true;
		public bool MaximizeOnLeaveIdle = true;
		public bool DisableOnEnterIdle = true;

		PointerIdlingDetector PointerIdlingDetector;

		void Start()
		{
			PointerIdlingDetector = GetComponent<PointerIdlingDetector>();
			StateChanged();
		}

		void OnEnable()
		{
			// In Unity, OnEnable runs before Start, so the detector may not have been fetched yet
			// when events are first subscribed.
			if( PointerIdlingDetector == null ) {
				PointerIdlingDetector = GetComponent<PointerIdlingDetector>();
			}
			PointerIdlingDetector._( i => {
				i.OnEnterIdle += OnEnterIdle;
				i.OnLeaveIdle += OnLeaveIdle;
			});
			
			MediaPlayer._( i => i.StateChanged += StateChanged );
		}
		void OnDisable()
		{
			PointerIdlingDetector._( i => {
				i.OnEnterIdle -= OnEnterIdle;
				i.OnLeaveIdle -= OnLeaveIdle;
			});

			MediaPlayer._( i => i.StateChanged -= StateChanged );
		}

		/// <summary>
		/// Any state other than Playing turns idle detection off, so panels are not minimized while
		/// paused or stopped.
		/// </summary>
		void StateChanged()
		{
			switch( MediaPlayer.State ) {
			case MediaPlayerState.Playing:
				PointerIdlingDetector._( i =>{ return (i.enabled = true); });
				break;
			default:
				PointerIdlingDetector._( i =>{ return (i.enabled = false); });
				break;
			}
		}

		void OnEnterIdle()
		{
			if( MinimizeOnEnterIdle ) {
				Minimize();
			}
			if( DisableOnEnterIdle ) {
				// With this flag set, idling fires only once; detection resumes only when
				// StateChanged next sees the Playing state.
				PointerIdlingDetector._( i =>{ return (i.enabled = false); });
			}
		}

		void OnLeaveIdle()
		{
			if( MaximizeOnLeaveIdle ) {
				Maximize();
			}
		}

		/// <summary>
		/// Minimize and Maximize set the same five objects to opposite visibility.
		/// </summary>
		public void Minimize()
		{
			MaximizedPanel._( i => i.gameObject.SetActive( false ));
			MinimizedPanel._( i => i.gameObject.SetActive( true ));
			MaximizeButton._( i => i.gameObject.SetActive( true ));
			MinimizeButton._( i => i.gameObject.SetActive( false ));
			OptionalMaximizedTransform._( i => i.gameObject.SetActive( false ));
		}

		public void Maximize()
		{
			MaximizedPanel._( i => i.gameObject.SetActive( true ));
			MinimizedPanel._( i => i.gameObject.SetActive( false ));
			MaximizeButton._( i => i.gameObject.SetActive( false ));
			MinimizeButton._( i => i.gameObject.SetActive( true ));
			OptionalMaximizedTransform._( i => i.gameObject.SetActive( true ));
		}
	}
}
