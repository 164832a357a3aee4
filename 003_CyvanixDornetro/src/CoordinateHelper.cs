using UnityEngine;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Documents are authored right-handed (forward is -z); Unity is left-handed. With Use the
    /// loaded data is mirrored along z into Unity's space; without it the data stays as authored and
    /// only the triangle winding is flipped, since the mirrored view reverses it.
    /// </summary>
    public static class CoordinateHelper
    {
        public static bool Use = false;

        public static bool FlipFace { get { return !Use; } }

        public static Vector3 ConvertCoordinate(Vector3 value)
        {
            return new Vector3(value.x, value.y, -value.z);
        }

        public static Quaternion ConvertCoordinate(Quaternion value)
        {
            return new Quaternion(-value.x, -value.y, value.z, value.w);
        }

        public static DualQuaternion ConvertCoordinate(DualQuaternion value)
        {
            return new DualQuaternion
            {
                Real = ConvertCoordinate(value.Real),
                Dual = new Quaternion(value.Dual.x, value.Dual.y, -value.Dual.z, -value.Dual.w),
            };
        }

        /// <summary>
        /// Mirrors the animation's keys in place and returns it.
        /// </summary>
        public static Animation ConvertCoordinate(Animation animation)
        {
            if (animation.Items != null)
            {
                animation.Items.ForEach(timeline => timeline.Items.ForEach(key => key.Spatial.Value = ConvertCoordinate(key.Spatial.Value)));
            }
            if (animation.PositionItems != null)
            {
                animation.PositionItems.ForEach(timeline => timeline.Items.ForEach(key => key.Position.Value = ConvertCoordinate(key.Position.Value)));
            }
            return animation;
        }

        /// <summary>
        /// Mirrors the document's models, cameras and animations in place.
        /// </summary>
        public static void ConvertCoordinate(Document document)
        {
            document.Models.ForEach(model =>
            {
                model.Transform.Value = ConvertCoordinate(model.Transform.Value);
                model.Vertices.ForEach(vertex =>
                {
                    vertex.Position = ConvertCoordinate(vertex.Position);
                    vertex.Normal = ConvertCoordinate(vertex.Normal);
                });
                model.Morphs.ForEach(morph => morph.Vertices.ForEach(vertex => vertex.Position.Value = ConvertCoordinate(vertex.Position.Value)));
                model.Bones.ForEach(bone =>
                {
                    bone.LocalBindPose.Value = ConvertCoordinate(bone.LocalBindPose.Value);
                    bone.InverseBindPose.Value = ConvertCoordinate(bone.InverseBindPose.Value);
                    bone.BindPose = ConvertCoordinate(bone.BindPose);
                    bone.Transform.Value = ConvertCoordinate(bone.Transform.Value);
                    bone.HeadPosition.Value = ConvertCoordinate(bone.HeadPosition.Value);
                    bone.TailPosition.Value = ConvertCoordinate(bone.TailPosition.Value);
                });
            });
            document.Cameras.ForEach(camera =>
            {
                camera.Transform.Value = ConvertCoordinate(camera.Transform.Value);
                camera.Target.Value = ConvertCoordinate(camera.Target.Value);
                camera.Up.Value = ConvertCoordinate(camera.Up.Value);
            });
            document.Animations.ForEach(animation => ConvertCoordinate(animation));
        }
    }
}
