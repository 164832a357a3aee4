using UnityEngine;

namespace Cyvanix.Dornetro
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Rigidbody))]
    public class DornetroRigidBody : MonoBehaviour
    {
        public RigidBody RigidBody;

        [ContextMenu("Add Joint")]
        public void AddJoint()
        {
            var go = new GameObject("Joint", typeof(DornetroJoint));
            // The joint becomes a child of this body, at the world position it was created with.
            go.transform.parent = this.transform;
        }

        public static void Remove(Component c)
        {
            // In the editor, while not playing, the object is destroyed at once, because the
            // deferred Destroy does not run then.
            if (Application.isEditor && !Application.isPlaying)
            {
                DestroyImmediate(c);
            }
            else
            {
                Destroy(c);
            }
        }
    }

}
