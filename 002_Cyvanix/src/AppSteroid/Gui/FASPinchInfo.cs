/*
 * Holds a start and a current position for each of two points.
 */
using UnityEngine;

namespace Cyvanix.AppSteroid.Gui
{
	public class FASPinchInfo
	{
		public Vector2 startPosition1;
		public Vector2 position1;
		public Vector2 startPosition2;
		public Vector2 position2;
	}
}
