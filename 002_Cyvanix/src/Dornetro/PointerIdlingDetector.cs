/*
 * Counts the time during which none of the mouse buttons 0 to MouseBottons−1 is held. It raises
 * OnEnterIdle or OnLeaveIdle only in the frame where that time crosses Duration.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Cyvanix.Dornetro
{
	public class PointerIdlingDetector : MonoBehaviour
	{
		float IdlingTime;

		public float Duration = 3;
		public int MouseBottons = 3;

		public event Action OnEnterIdle;
		public event Action OnLeaveIdle;

		public bool Idling { get { return IdlingTime >= Duration; } }

		public void OnEnable ()
		{
			Reset ();
		}

		public void Update ()
		{
			var pressed = Enumerable.Range (0, MouseBottons).Any (i => Input.GetMouseButton (i));
			var last = IdlingTime;
			IdlingTime = pressed ? 0.0f : IdlingTime + Time.deltaTime;
			// With Duration 3 and 0.5 s frames, the sixth unpressed frame reaches 3.0 and fires
			// OnEnterIdle once. A later press drops the time to 0 and fires OnLeaveIdle.
			if (last < Duration && Idling) {
				if (OnEnterIdle != null)
					OnEnterIdle ();
			} else if (last >= Duration && !Idling) {
				if (OnLeaveIdle != null)
					OnLeaveIdle ();
			}
		}

		public void Reset ()
		{
			IdlingTime = 0.0f;
		}
	}
}
