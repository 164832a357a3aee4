/*
 * Holds one skeleton bone: the data that XmlSerializer writes (names, parent index, bind poses,
 * head and tail positions, IK usage) and, beside it, runtime transforms marked XmlIgnore. The
 * constructor sets every pose to identity. A freshly deserialized bone therefore keeps an identity
 * BindPose until Validate derives it from InverseBindPose. Validate must run after loading and
 * after any change to InverseBindPose.
 */
using System.Xml.Serialization;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Skeleton bone. Transform is local to the parent; WorldTransform and SkinTransform are made
    /// by Model.UpdateBones; BindPose is the inverse of InverseBindPose, set by Validate.
    /// </summary>
    public class Bone
    {
        public int Index { get; set; }
        public Names Names { get; set; }
        public short ParentIndex { get; set; }
        public RefDualQuaternion LocalBindPose { get; set; }
        public RefDualQuaternion InverseBindPose { get; set; }
        public RefVector3 HeadPosition { get; set; }
        public RefVector3 TailPosition { get; set; }
        public InverseKinematicsUsage InverseKinematicsUsage { get; set; }

        [XmlIgnore]
        public DualQuaternion BindPose { get; set; }
        [XmlIgnore]
        public RefDualQuaternion Transform { get; set; }
        [XmlIgnore]
        public RefDualQuaternion WorldTransform { get; set; }
        [XmlIgnore]
        public RefDualQuaternion SkinTransform { get; set; }
        [XmlIgnore]
        public RefDualQuaternion PreviousTransform { get; set; }
        [XmlIgnore]
        public bool ValidWorldTransform { get; set; }

        public Bone()
        {
            // -1 lies outside every valid index, so a new bone names no parent index until one is
            // set.
            ParentIndex = -1;
            LocalBindPose = DualQuaternion.Identity;
            InverseBindPose = DualQuaternion.Identity;
            HeadPosition = Vector3Helper.Zero;
            TailPosition = Vector3Helper.Zero;
            BindPose = DualQuaternion.Identity;
            Transform = DualQuaternion.Identity;
            WorldTransform = DualQuaternion.Identity;
            SkinTransform = DualQuaternion.Identity;
            PreviousTransform = DualQuaternion.Identity;
        }

        public void Validate()
        {
            DualQuaternion bindPose;
            // Works through a local because BindPose is a property and cannot be passed as an out
            // argument; InverseBindPose's Value is read by reference.
            DualQuaternion.Invert(ref InverseBindPose.Value, out bindPose);
            BindPose = bindPose;
            // After the bind pose changes, the cached world transform is marked as not valid.
            ValidWorldTransform = false;
        }

        /// <summary>
        /// Copy with its own transforms.
        /// </summary>
        public Bone Clone()
        {
            // Every Ref* holder is filled from the source's Value rather than sharing the holder.
            // Names is handed over as the same instance. BindPose is a struct and is copied.
            return new Bone
            {
                Index = Index,
                Names = Names,
                ParentIndex = ParentIndex,
                LocalBindPose = LocalBindPose.Value,
                InverseBindPose = InverseBindPose.Value,
                HeadPosition = HeadPosition.Value,
                TailPosition = TailPosition.Value,
                InverseKinematicsUsage = InverseKinematicsUsage,
                BindPose = BindPose,
                Transform = Transform.Value,
                WorldTransform = WorldTransform.Value,
                SkinTransform = SkinTransform.Value,
                PreviousTransform = PreviousTransform.Value,
                ValidWorldTransform = ValidWorldTransform,
            };
        }
    }
}
