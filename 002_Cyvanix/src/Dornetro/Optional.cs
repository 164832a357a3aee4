using UnityEngine;

namespace Cyvanix.Dornetro{
	public class Optional : MonoBehaviour
	{
		public bool OnlyOnDebugBuild;

		void Awake ()
		{
			// Hidden only when flagged and not running a debug build; otherwise it is always shown.
			this.gameObject.SetActive(!OnlyOnDebugBuild || Debug.isDebugBuild);
		}
	}
}
