// Stand-in for the Unity engine (UnityEngine physics): rigid bodies, colliders, joints and the character
// controller hold their settings; nothing is simulated. Physics.RaycastAll tests the sphere colliders along
// the ray; CharacterController.Move moves the transform (no colliders stop it, so it is never grounded).
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Rigidbody : Component
    {
        public bool isKinematic;
        public float mass = 1f;
        public float angularDrag = 0.05f;

        public void WakeUp()
        {
        }
    }

    public partial class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public partial class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    public partial class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
    }

    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public partial class CharacterController : Collider
    {
        public bool isGrounded { get; private set; }

        public CollisionFlags Move(Vector3 motion)
        {
            transform.position += motion;
            return CollisionFlags.None;
        }
    }

    public partial struct SoftJointLimit
    {
        public float limit;
    }

    public partial class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor;
        public Vector3 axis = Vector3.right;
    }

    public partial class CharacterJoint : Joint
    {
        public Vector3 swingAxis = Vector3.up;
        public SoftJointLimit lowTwistLimit;
        public SoftJointLimit highTwistLimit;
        public SoftJointLimit swing1Limit;
        public SoftJointLimit swing2Limit;
    }

    public partial struct RaycastHit
    {
        public float distance;
        public Collider collider;
    }

    public static partial class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        // Hits of the enabled sphere colliders (radius scaled by the largest axis of the lossy scale) on the
        // layers of layerMask, within maxDistance, in no set order.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            var d = ray.direction.normalized;
            foreach (var s in Object.FindObjectsOfType<SphereCollider>())
            {
                if (!s.enabled || (layerMask & (1 << s.gameObject.layer)) == 0)
                {
                    continue;
                }
                var scale = s.transform.lossyScale;
                var r = s.radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
                var c = s.transform.TransformPoint(s.center);
                var oc = ray.origin - c;
                var b = Vector3.Dot(oc, d);
                var disc = b * b - (Vector3.Dot(oc, oc) - r * r);
                if (disc < 0f)
                {
                    continue;
                }
                var t = -b - Mathf.Sqrt(disc);
                if (t < 0f)
                {
                    t = -b + Mathf.Sqrt(disc);
                    if (t < 0f)
                    {
                        continue;
                    }
                }
                if (t <= maxDistance)
                {
                    var p = ray.origin + d * t;
                    hits.Add(new RaycastHit { distance = t, collider = s });
                }
            }
            return hits.ToArray();
        }

        // Nothing collides here, so there is nothing to ignore.
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
        }
    }
}
