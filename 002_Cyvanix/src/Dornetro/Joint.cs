/*
 * Serializable plain data record for a joint linking two bodies referenced by name strings,
 * holding an anchor, two axes, four limits and an enabled flag.
 */
using UnityEngine;

namespace Cyvanix.Dornetro
{
	[System.Serializable]
	public class Joint
	{
		public string 	Name;
		public JointStyle	Style;
		
		public string	BodyA;
		public string	BodyB;
		
		public Vector3	Anchor;
		public Vector3	Axis0;
		public Vector3	Axis1;
		
		public JointLimit	LowTwist;
		public JointLimit	HighTwist;
		public JointLimit	Swing1;
		public JointLimit 	Swing2;

		public bool		Enabled = true;
		
		public Joint()
		{
		}		

		public override string ToString ()
		{
			// Yields, for example, "Knee: [Thigh]-[Shin]".
			return string.Format ("{0}: [{1}]-[{2}]", Name, BodyA, BodyB);
		}		
	}
}
