/*
 * Opens the AppSteroid GUI with the sections chosen by the boolean flags, either on Start or when
 * Go is called.
 */
using UnityEngine;

using Cyvanix.AppSteroid;

namespace Cyvanix.Dornetro
{
	[RequireComponent(typeof(CyvanixAppSteroid))]
	public class FASLoader : MonoBehaviour
	{
		public bool LeaderboardsEnabled;
		public bool ForumEnabled = true;
		public bool MyProfileEnabled = true;
		public bool GroupMessageEnabled = true;

		public string ReturnScene ;

		public bool LoadOnStart;
		// Use this for initialization
		public void Start () {
			if(LoadOnStart){
				this.Go();
			}
		}

		public void Go(){
			// Starts from None and ORs in one flag per enabled section; with all flags off, None
			// is passed.
			var mode = FASGui.Mode.None;

			if(ForumEnabled) mode |= FASGui.Mode.Forum;
			if(LeaderboardsEnabled) mode |= FASGui.Mode.Leaderboard;
			if(MyProfileEnabled) mode |= FASGui.Mode.MyProfile;
			if(GroupMessageEnabled) mode |= FASGui.Mode.GroupMessage;

			// ReturnScene is handed on with the mode.
			FASGui.ShowGUI(mode, this.ReturnScene);
		}
		
	}
}
