using UnityEngine;

namespace Cyvanix.Dornetro{
	public class Optional : MonoBehaviour
	{
		public bool OnlyOnDebugBuild;

		void Awake ()
		{
			// Active only when flagged and running a debug build; otherwise it is always hidden.
			this.gameObject.SetActive(OnlyOnDebugBuild && Debug.isDebugBuild);
		}
	}
}
