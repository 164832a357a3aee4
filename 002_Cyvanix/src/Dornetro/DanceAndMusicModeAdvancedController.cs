/*
 * Switches the scene between a dressing-room mode and a dance-floor mode. Each Go method sets the
 * same group of views, objects and headers to opposite states, so the two modes mirror each other,
 * and it also tells the mode controller which mode was entered.
 */
using UnityEngine;

namespace Cyvanix.Dornetro{
	public class DanceAndMusicModeAdvancedController : MonoBehaviour
	{
		public AspectListView AspectListView;
		public DornetroAutomaton DornetroAutomaton;
		public UniversalMediaPlayer UniversalMediaPlayer;

		public DanceAndMusicModeController DanceAndMusicModeController;

		public DanceAndMusicMode StartupMode = DanceAndMusicMode.Dress;

		public AspectCameraController AspectCameraController;
		
		public GameObject MyRoom;
		public GameObject Stage;
		public GameObject Background;

		public Transform MyRoomHeader;
		public Transform DanceFloorHeader;
		public Transform TopMenu;

		// Use this for initialization
		public void Start()
		{
			// Only Dress and Dance are handled; any other StartupMode value enters neither mode
			// and leaves the scene as it was authored.
			switch(StartupMode){
			case DanceAndMusicMode.Dress: GoToMyRoom();break;
			case DanceAndMusicMode.Dance: GoToDanceFloor();break;
			}
		}

		public void GoToMyRoom(){
			this.AspectListView._(i=>i.OpenView());
			this.UniversalMediaPlayer._(i=>i.Stop());
			this.DornetroAutomaton._(i=>i.SetAutomatonBooleanParameter("Dress"));

			// In room mode the camera follows folder changes again; GoToDanceFloor turns this off.
			this.AspectCameraController.FollowsFolderChanges = true;

			MyRoom._(i=>i.SetActive(true));
			Stage._(i=>i.SetActive(false));
			Background._(i=>i.SetActive(false));

			DanceAndMusicModeController.GoToDress();

			MyRoomHeader._(i=>i.gameObject.SetActive(true));
			DanceFloorHeader._(i=>i.gameObject.SetActive(false));
			TopMenu._(i=>i.gameObject.SetActive(false));
		}

		public void GoToDanceFloor(){
			this.AspectListView._(i=>i.CloseView());
			this.DornetroAutomaton._(i=>i.ResetAutomatonBooleanParameter("Dress"));

			// The camera is first pinned to the dance-floor keywords, and only then is folder
			// following turned off, so later folder changes cannot move it away.
			this.AspectCameraController.SwitchByKeywords("@dance.floor");
			this.AspectCameraController.FollowsFolderChanges = false;

			MyRoom._(i=>i.SetActive(false));
			Stage._(i=>i.SetActive(true));
			Background._(i=>i.SetActive(true));

			DanceAndMusicModeController.GoToDance();

			MyRoomHeader._(i=>i.gameObject.SetActive(false));
			DanceFloorHeader._(i=>i.gameObject.SetActive(true));
			// TopMenu is hidden in both modes.
			TopMenu._(i=>i.gameObject.SetActive(false));
		}





	}
}
