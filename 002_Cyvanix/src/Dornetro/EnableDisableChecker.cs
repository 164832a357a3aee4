/*
 * Logs the object's name whenever it is enabled or disabled.
 */
using UnityEngine;

namespace Cyvanix.Dornetro{
	public class EnableDisableChecker : MonoBehaviour {

		void OnEnable()
		{
			Debug.Log("OnEnable: " + name);
		}

		void OnDisable()
		{
			Debug.Log("OnDisable: " + name);
		}

	}
}
