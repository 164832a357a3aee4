using System.Collections.Generic;
using UnityEngine;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// When an inverse kinematics group applies; Model.UpdateInverseKinematics runs the groups of
    /// the model's usage.
    /// </summary>
    public enum InverseKinematicsUsage
    {
        Default,
    }

    /// <summary>
    /// A chain solved by cyclic coordinate descent: the Links (from the effector's parent towards
    /// the root) turn so that the Effector bone reaches the Target bone's position.
    /// </summary>
    public class InverseKinematicsGroup
    {
        public InverseKinematicsUsage Usage { get; set; }
        public int Target { get; set; }
        public int Effector { get; set; }
        public List<int> Links { get; set; }
        public int Iterations { get; set; }

        /// <summary>
        /// Largest turn of one link in one iteration, in radians.
        /// </summary>
        public float AngleLimit { get; set; }

        public InverseKinematicsGroup()
        {
            Links = new List<int>();
            Iterations = 8;
            AngleLimit = Mathf.PI;
        }

        /// <summary>
        /// Puts the links back into their bind pose.
        /// </summary>
        public void ResetInverseKinematics(Model model)
        {
            foreach (var index in Links)
            {
                var bone = model.Bones[index];
                bone.Transform.Value = (bone.ParentIndex < 0) ?
                    bone.BindPose :
                    model.Bones[bone.ParentIndex].InverseBindPose.Value * bone.BindPose;
                bone.ValidWorldTransform = false;
            }
            model.UpdateBones();
        }

        public void UpdateInverseKinematics(Model model)
        {
            var goal = model.Bones[Target].WorldTransform.Position;
            var effector = model.Bones[Effector];
            for (var iteration = 0; iteration < Iterations; iteration++)
            {
                foreach (var index in Links)
                {
                    var link = model.Bones[index];
                    var origin = link.WorldTransform.Position;
                    var toEffector = effector.WorldTransform.Position - origin;
                    var toGoal = goal - origin;
                    if (toEffector.sqrMagnitude < 1e-12f || toGoal.sqrMagnitude < 1e-12f)
                    {
                        continue;
                    }
                    toEffector.Normalize();
                    toGoal.Normalize();
                    var angle = Mathf.Acos(Helper.Clamp(Vector3.Dot(toEffector, toGoal), -1f, 1f));
                    var axis = Vector3.Cross(toEffector, toGoal);
                    if (angle < 1e-5f || axis.sqrMagnitude < 1e-12f)
                    {
                        continue;
                    }
                    // The turn is found in world space and applied in the link's own space.
                    var world = link.WorldTransform.Value.Real;
                    axis = Quaternion.Inverse(world) * axis.normalized;
                    var turn = QuaternionHelper.CreateFromAxisAngle(axis, Helper.Clamp(angle, -AngleLimit, AngleLimit));
                    link.Transform.Value = DualQuaternion.CreateFromRotationPosition(link.Transform.Value.Real * turn, link.Transform.Position);
                    link.ValidWorldTransform = false;
                    model.UpdateBones();
                }
                if ((effector.WorldTransform.Position - goal).sqrMagnitude < 1e-8f)
                {
                    break;
                }
            }
        }
    }
}
