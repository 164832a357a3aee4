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
            // In the editor the object is destroyed at once, because the deferred Destroy does not
            // run while the editor is not playing.
            if (Application.isEditor)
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
