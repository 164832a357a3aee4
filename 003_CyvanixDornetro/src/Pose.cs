/*
 * Holds one transform per bone so that two sampled poses can be blended bone by bone into a model.
 */
using UnityEngine;
using System;

namespace Cyvanix.Dornetro
{
    public class Pose
    {
        public DualQuaternion[] Transforms = new DualQuaternion[] { };
        
        /// <summary>
        /// Resizes Transforms to the model's bone count, then copies each bone's transform by
        /// index.
        /// </summary>
        public void ReadFrom(Model model)
        {
            if (Transforms.Length != model.Bones.Count)
            {
                Array.Resize(ref Transforms, model.Bones.Count);
            }

            for (int i = 0; i < model.Bones.Count; i++)
            {
                Transforms[i] = model.Bones[i].Transform;
            }
        }

        /// <summary>
        /// Both poses and the model must have equal bone counts, or InvalidOperationException is
        /// thrown; each bone's transform is overwritten with the slerp of a and b at amount.
        /// </summary>
        public static void Lerp(Pose a, Pose b, float amount, Model result)
        {
            if (a.Transforms.Length != b.Transforms.Length)
            {
                throw new InvalidOperationException();
            }
            if (a.Transforms.Length != result.Bones.Count)
            {
                throw new InvalidOperationException();
            }

            for (int i = 0; i < result.Bones.Count; i++)
            {
                DualQuaternion.Slerp(ref a.Transforms[i], ref b.Transforms[i], amount, out result.Bones[i].Transform.Value);
            }
        }
    }
}
