/*
 * Builds and removes Unity physics for a character from serializable settings. Apply is the main
 * path: it ensures a "Joints" child exists, adds a DornetroRigidBody, Rigidbody settings and child
 * collider objects on each enabled body's bone, wires CharacterJoints between bodies it can find,
 * applies ignore-collision rules from group masks, then asks each DornetroDocument below the root
 * to refresh its rigidbodies. Bodies, bones and joint ends are matched only by GameObject name.
 * RemovePhysics undoes this, ApplyRagdoll switches kinematic state by semantic tag, and the
 * mirroring and scaling methods rewrite the settings themselves, so they take effect only on a
 * later Apply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cyvanix.Dornetro {

	[Serializable]
	public class DornetroPhysics : MonoBehaviour {
		public GameObject Avatar;
		public List<RigidBody> RigidBodies;
		public List<Joint> Joints;
	}

	[Serializable]
	public class RigidBody {
		public string Name;
		public string Bone;
		/// <summary>
		/// Apply makes the Rigidbody kinematic only when this is MoveStyle.Kinematic.
		/// </summary>
		public MoveStyle MoveStyle;
		/// <summary>
		/// Comma-separated tags; ApplyRagdoll looks for "ragdoll" and "stiff" among them.
		/// </summary>
		public string Semantics;
		public List<Collider> Colliders;
		public bool Enabled = true;
		/// <summary>
		/// UpdateCollisionGroups ignores collisions between two bodies when either one's
		/// IgnoreGroups shares a bit with the other's Groups.
		/// </summary>
		public CollisionGroups Groups = CollisionGroups.All;
		public CollisionGroups IgnoreGroups = CollisionGroups.All;
		public float Mass = 1f;
		public float AngularDrag = 100f;

		public RigidBody ()
		{
			Mass = 1f;
			Groups = CollisionGroups.All;
		}
	}

	[Serializable]
	public class Collider {
		public string Name;
		public Shape Shape;
		public Vector3 Center;

		/// <summary>
		/// Rotation is stored as Euler angles; setting Rotation writes Unity's normalized angles,
		/// so a value read back can have different but equivalent angles.
		/// </summary>
		[SerializeField]
		public Vector3 eulerAngles;

		public Quaternion Rotation {
			get {
				return Quaternion.Euler (eulerAngles);
			}
			set {
				eulerAngles = value.eulerAngles;
			}
		}

		public bool Enabled = true;
		public Vector3 Size = Vector3.one;
	}

	[Serializable]
	public class JointLimit {
		public float Limit;
	}

	public static class DornetroPhysicsHelper
	{
		#region Setup
		public static DornetroRigidBody[] RigidBodies(this GameObject root)
		{
			return root.GetComponentsInChildren<DornetroRigidBody>();
		}

		/// <summary>
		/// Expects both joint ends to exist among the root's bodies, since BodyA and BodyB are
		/// dereferenced; Apply checks this before calling. The CharacterJoint sits on BodyB's
		/// object and connects to BodyA's Rigidbody, while the DornetroJoint object goes under the
		/// "Joints" child and moves to BodyB's position.
		/// </summary>
		public static void AddJoint(this GameObject root, Dornetro.Joint joint)
		{
			DornetroRigidBody[] rigidBodies = root.RigidBodies();
			DornetroRigidBody lhs = rigidBodies.FirstOrDefault (i => i.name == joint.BodyA);
			DornetroRigidBody rhs = rigidBodies.FirstOrDefault (i => i.name == joint.BodyB);
			var newChild = new GameObject (joint.Name);
			var resultJoint = newChild.AddComponent<DornetroJoint> ();
			resultJoint.Joint = joint;
			Transform joints = root.transform.Find ("Joints");
			newChild.transform.parent = joints;
			resultJoint.BodyA = lhs;
			resultJoint.BodyB = rhs;
			CharacterJoint child_cj = resultJoint.BodyB.gameObject.AddComponent<CharacterJoint> ();
			child_cj.anchor = joint.Anchor;
			child_cj.axis = joint.Axis0;
			child_cj.swingAxis = joint.Axis1;
			child_cj.lowTwistLimit =  ToSoftJointLimit(joint.LowTwist);
			child_cj.highTwistLimit =  ToSoftJointLimit(joint.HighTwist);
			child_cj.swing1Limit =  ToSoftJointLimit(joint.Swing1);
			child_cj.swing2Limit =  ToSoftJointLimit(joint.Swing2);

			resultJoint.Target = child_cj;
			child_cj.connectedBody = resultJoint.BodyA.gameObject.GetComponent<Rigidbody> ();
			resultJoint.transform.position = child_cj.transform.position;
			resultJoint.UpdateName ();
		}

		/// <summary>
		/// Example: BodyA named "Hips" and no BodyB gives "[Hips]-[None] Joint".
		/// </summary>
		public static void UpdateName(this DornetroJoint joint)
		{
			var lhs = joint.BodyA != null ? joint.BodyA.name : "None";
			var rhs = joint.BodyB != null ? joint.BodyB.name : "None";
			joint.gameObject.name = string.Format("[{0}]-[{1}] Joint",lhs,rhs);
		}

		/// <summary>
		/// DestroyImmediate is used whenever running inside the editor, in or out of play mode;
		/// Destroy only takes effect at the end of the frame.
		/// </summary>
		public static void Remove(UnityEngine.Object c)
		{
			if (c == null) {
				return;
			}
			if (Application.isEditor) {
				UnityEngine.Object.DestroyImmediate (c);
			} else {
				UnityEngine.Object.Destroy (c);
			}
		}

		/// <summary>
		/// Only the limit is copied; the other SoftJointLimit fields keep their defaults.
		/// </summary>
		public static SoftJointLimit ToSoftJointLimit(this JointLimit s)
		{
			return new SoftJointLimit(){ limit = s.Limit };
		}

		#endregion


		#region Runtime

		/// <summary>
		/// Joints are removed before Rigidbodies because Unity joints require a Rigidbody on their
		/// object. Collider objects are deleted whole, as AddCollider creates one object per
		/// collider, but the root itself is never destroyed.
		/// </summary>
		public static void RemovePhysics(this GameObject root){
			if(root==null) {
				return;
			}
			foreach(Component c in root.GetComponentsInChildren( typeof(DornetroRigidBody))) {
				var rb = (DornetroRigidBody)c;
				Remove (rb);
			}
			foreach(Component c in root.GetComponentsInChildren( typeof(DornetroJoint))) {
				var joint = (DornetroJoint)c;
				if(joint.gameObject!=root) {
					Remove (joint.gameObject);
				}
			}
			foreach(Component c in root.GetComponentsInChildren( typeof(UnityEngine.Joint))) {
				var joint = (UnityEngine.Joint)c;
				Remove (joint);
			}
			foreach(Component c in root.GetComponentsInChildren( typeof(UnityEngine.Collider))) {
				var collider = (UnityEngine.Collider)c;
				if(collider.gameObject!=root) {
					Remove (collider.gameObject);
				}
			}
			foreach(Component c in root.GetComponentsInChildren( typeof(UnityEngine.Rigidbody))) {
				var rb = (UnityEngine.Rigidbody)c;
				Remove (rb);
			}
		}

		/// <summary>
		/// A null argument leaves that category untouched; true makes its bodies non-kinematic and
		/// wakes them, false makes them kinematic. "ragdoll" wins over "stiff": a body tagged
		/// "ragdoll,stiff" follows only ragdollEnabled.
		/// </summary>
		public static void ApplyRagdoll(this GameObject root, bool? ragdollEnabled, bool? stiffEnabled, bool? otherwiseEnabled)
		{
			foreach(Component c in root.GetComponentsInChildren( typeof(DornetroRigidBody))) {
				var body = (DornetroRigidBody)c;
				if(body.RigidBody.Semantics!=null && CsvHelper.DecodeCsvElements (body.RigidBody.Semantics).Contains ("ragdoll")) {
					if(ragdollEnabled!=null) {
						body.GetComponent<Rigidbody> ().isKinematic = !(bool)ragdollEnabled;
						if((bool)ragdollEnabled) {
							body.GetComponent<Rigidbody> ().WakeUp ();
						}
					}
				}
				else if(body.RigidBody.Semantics!=null && CsvHelper.DecodeCsvElements (body.RigidBody.Semantics).Contains ("stiff")) {
					if(stiffEnabled!=null) {
						body.GetComponent<Rigidbody> ().isKinematic = !(bool)stiffEnabled;
						if((bool)stiffEnabled) {
							body.GetComponent<Rigidbody> ().WakeUp ();
						}
					}
				} else {
					if(otherwiseEnabled!=null) {
						body.GetComponent<Rigidbody> ().isKinematic = !(bool)otherwiseEnabled;
						if((bool)otherwiseEnabled) {
							body.GetComponent<Rigidbody> ().WakeUp ();
						}
					}
				}
			}
		}

		public static void Apply(this DornetroPhysics physics, GameObject root, System.Text.StringBuilder text = null)
		{
			// AddJoint parents joint objects under this child, so it must exist before the joint
			// loop.
			if (root.transform.Find ("Joints") == null) {
				var joints = new GameObject ("Joints");
				joints.transform.parent = root.transform;
			}
			Transform[] transforms = root.GetComponentsInChildren<Transform>();
			foreach (RigidBody i in physics.RigidBodies.Where(m=>m.Enabled)) {
				// The first transform named like the bone wins; later ones with the same name get
				// no body.
				bool IsBone(Transform p) => p.name == i.Bone;
				var target = transforms.Where(IsBone).FirstOrDefault();
				if (target != null) {
					var rb = target.gameObject.AddComponent<DornetroRigidBody> ();
					rb.hideFlags = target.gameObject.hideFlags;
					rb.RigidBody = i;
					// Assumes DornetroRigidBody brings a Rigidbody with it; otherwise dyn is null
					// here.
					var dyn = rb.GetComponent<Rigidbody> ();
					dyn.isKinematic = i.MoveStyle == MoveStyle.Kinematic;
					dyn.mass = i.Mass;
					dyn.angularDrag = i.AngularDrag;
					target.gameObject.AddColliders (rb);
				} else {
					if(text!=null) {
						text.AppendFormat ("Rigid body {0}'s target bone {1} is not found.\r\n", i.Name, i.Bone);
					}
				}
			}

			DornetroRigidBody[] rigidBodies = root.RigidBodies();
			foreach (Dornetro.Joint j in physics.Joints.Where(p=>p.Enabled)) {
				bool IsBodyA(DornetroRigidBody i) => i.name == j.BodyA;
				DornetroRigidBody lhs = rigidBodies.FirstOrDefault(IsBodyA);
				bool IsBodyB(DornetroRigidBody i) => i.name == j.BodyB;
				DornetroRigidBody rhs = rigidBodies.FirstOrDefault(IsBodyB);
				// Both ends are checked here because AddJoint dereferences them without checking.
				if (lhs != null && rhs != null) {
					root.AddJoint (j);
				} else {
					if(text!=null) {
						text.AppendFormat ("Joint {0} ignored: body A/B not found.\r\n", j.Name);
					}
				}
			}

			// Collision-ignore lines appended afterwards by UpdateCollisionGroups stay in text but
			// are not logged here.
			if(text!=null && text.Length>0) {
				Debug.LogWarning (text.ToString ());
			}

			physics.UpdateCollisionGroups (root, text);
			RefreshModelRigidbodies (root);
		}

		static void RefreshModelRigidbodies(GameObject gameObject)
		{
			foreach (DornetroDocument document in gameObject.GetComponentsInChildren<DornetroDocument>()) {
				document.RefreshRigidbodies ();
			}
		}

		static void UpdateCollisionGroups(this DornetroPhysics physics, GameObject avatar, System.Text.StringBuilder text = null)
		{
			// ToDictionary throws if two bodies share a name. Lookup is by Bone because each
			// DornetroRigidBody was added on the bone's own object, so its name is the bone name.
			var nameToRb = RigidBodies (avatar).ToDictionary (i => i.name);
			DornetroRigidBody[] rbs = physics.RigidBodies.Select (r => {
				DornetroRigidBody v = null;
				nameToRb.TryGetValue (r.Bone, out v);
				return v;
			} ).Where (r=>r!=null).ToArray ();
			// Each unordered pair is visited once. Example: if k's IgnoreGroups has bit 4 set and
			// l's Groups also has bit 4, the AND is nonzero and every collider of k ignores every
			// collider of l.
			for (int k = 0; k < rbs.Length; k++) {
				for(int l=k+1;l<rbs.Length;l++) {
					if((((int)rbs[k].RigidBody.IgnoreGroups & (int)rbs[l].RigidBody.Groups) |
						((int)rbs[l].RigidBody.IgnoreGroups & (int)rbs[k].RigidBody.Groups))!=0) {
						IgnoreCollision (rbs [k], rbs [l], true, text);
					}
				}
			}
			// The lambda makes every body ignore the enabled controller's own collider, so the
			// character's capsule does not push against its own limbs.
			avatar.GetComponent<CharacterController> ()._ (cc => {
				if (cc.enabled) {
					var c = cc.GetComponent<UnityEngine.Collider>();
					for (int k = 0; k < rbs.Length; k++) {
						IgnoreCollision (rbs [k], c, true, text);
					}
				}
			});
		}

		/// <summary>
		/// Direct children only, not the object itself.
		/// </summary>
		public static IEnumerable<GameObject> Children(this GameObject gameObject)
		{
			foreach (Transform child in gameObject.transform) {
				yield return child.gameObject;
			}
		}

		/// <summary>
		/// Depth-first, each parent before its descendants; the object itself is excluded.
		/// </summary>
		public static IEnumerable<GameObject> ChildrenRecursive(this GameObject gameObject)
		{
			foreach (Transform child in gameObject.transform) {
				yield return child.gameObject;
				foreach (GameObject sub in child.gameObject.ChildrenRecursive()) {
					yield return sub;
				}
			}
		}

		public static IEnumerable<UnityEngine.Collider> Colliders(this DornetroRigidBody item)
		{
			// Child objects that carry their own DornetroRigidBody are skipped, so a nested body's
			// colliders are not counted as this body's.
			return item.gameObject.Children ().Where (i => i.GetComponent<DornetroRigidBody> () == null)
				.SelectMany(i=>i.GetComponentsInChildren<UnityEngine.Collider>());
		}

		/// <summary>
		/// Each collider of a is paired with each of b, skipping identical ones; 2 and 3 colliders
		/// give 6 IgnoreCollision calls.
		/// </summary>
		public static void IgnoreCollision(DornetroRigidBody a, DornetroRigidBody b, bool ignore = true,
			System.Text.StringBuilder log = null)
		{
			if (a == b) {
				throw new System.Exception ("Two rigid bodies must not same.");
			}
			var ca = a.Colliders ().ToArray ();
			var cb = b.Colliders ().ToArray ();
			for (int i = 0; i < ca.Length; i++) {
				for (int j = 0; j < cb.Length; j++) {
					if (ca [i] != cb [j]) {
						Physics.IgnoreCollision (ca [i], cb [j], ignore);
						log._ (l => l.AppendFormat ("Ignore collision: {0}-{1}\r\n",ca [i],cb [j]));
					}
				}
			}
		}

		public static void IgnoreCollision(DornetroRigidBody a, UnityEngine.Collider c, bool ignore = true,
			System.Text.StringBuilder log = null)
		{
			// Unlike Colliders(), this takes every collider under a, including nested bodies and
			// a's own object.
			var ca = a.gameObject.GetComponentsInChildren<UnityEngine.Collider> ();
			for (int i = 0; i < ca.Length; i++) {
				if (ca [i] != c) {
					Physics.IgnoreCollision (ca [i], c, ignore);
					if(log!=null) {
						log.AppendFormat ("Ignore collision: {0}-{1}\r\n",ca [i],c);
					}
				}
			}
		}

		public static void AddColliders(this GameObject root, DornetroRigidBody rigidBody)
		{
			var rb = rigidBody.RigidBody;
			if (rb != null) {
				foreach (Collider item in rb.Colliders.Where(i=>i.Enabled)) {
					AddCollider (rigidBody, item);
				}
			}
		}

		/// <summary>
		/// The child object gets unit scale, so Size alone sets the collider's dimensions. A box
		/// uses all of Size, a sphere Size.x as radius, a capsule Size.x as radius and Size.y as
		/// height; any other shape leaves the object with no collider.
		/// </summary>
		public static void AddCollider(DornetroRigidBody rigidBody, Collider collider)
		{
			var newCollider = new GameObject (string.Format("Collider [{0}]",
				string.IsNullOrEmpty(collider.Name)?rigidBody.gameObject.name:collider.Name));
			newCollider.hideFlags = rigidBody.gameObject.hideFlags;
			newCollider.transform.parent = rigidBody.gameObject.transform;
			newCollider.transform.localPosition = collider.Center;
			newCollider.transform.localRotation = collider.Rotation;
			newCollider.transform.localScale = Vector3.one;

			switch (collider.Shape) {
			case Shape.Box:
				var box = newCollider.Component<BoxCollider>();
				box.hideFlags = HideFlags.NotEditable;
				box.size = collider.Size;
				break;
			case Shape.Sphere:
				var sphere = newCollider.Component<SphereCollider> ();
				sphere.hideFlags = HideFlags.NotEditable;
				sphere.radius = collider.Size.x;
				break;
			case Shape.Capsule:
				var capsule = newCollider.Component<CapsuleCollider> ();
				capsule.hideFlags = HideFlags.NotEditable;
				capsule.radius = collider.Size.x;
				capsule.height = collider.Size.y;
				break;
			}
		}

		#endregion

		#region Mirroring

		/// <summary>
		/// Only positions and sizes scale; rotations and joint limits do not. Example: scale 0.5
		/// turns Size (2,1,1) into (1,0.5,0.5), so a sphere's radius becomes 1.
		/// </summary>
		public static void ApplyScaling(this DornetroPhysics physics, float scale)
		{
			physics.RigidBodies.ForEach (r => {
				r.Colliders.ForEach (c => {
					c.Center *= scale;
					c.Size *= scale;
				});
			});
			physics.Joints.ForEach (j => {
				j.Anchor *= scale;
			});
		}

		/// <summary>
		/// Twist limits swap and negate: low -30 and high 60 become low -60 and high 30. Swing
		/// limits are left as they are.
		/// </summary>
		public static void ApplyJointLimitMirroring(this DornetroPhysics physics)
		{
			physics.Joints.ForEach (j => {
				var lower = j.LowTwist.Limit;
				j.LowTwist.Limit = -j.HighTwist.Limit;
				j.HighTwist.Limit = -lower;
			});
		}

		/// <summary>
		/// Only collider rotations change; Center stays as it was.
		/// </summary>
		public static void ApplyRigidBodyMirroring(this DornetroPhysics physics)
		{
			physics.RigidBodies.ForEach (r => {
				r.Colliders.ForEach (c => {
					c.Rotation = CoordinateHelper.ConvertCoordinate(c.Rotation);
				});
			});
		}
		#endregion
	}
}
