namespace Cyvanix.Dornetro
{
	using System;
	using UnityEngine;

	/// <summary>
	/// Links a joint to the two Dornetro bodies it connects.
	/// </summary>
	[Serializable]
	public class DornetroJoint : MonoBehaviour
	{
		public Joint Joint;
		public DornetroRigidBody BodyA;
		public DornetroRigidBody BodyB;
		public CharacterJoint Target;
	}
}
