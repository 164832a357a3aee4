using System.Collections.Generic;
using UnityEngine;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Samples the bone timelines of an animation into a model. A key's Spatial is the bone's
    /// movement from its rest pose, so an identity key leaves the bone at rest.
    /// </summary>
    public class AnimationSampler
    {
        private Animation animation;
        public Animation Animation
        {
            get { return animation; }
            set
            {
                this.animation = value;

                this.timelineDictionary.Clear();

                if (this.animation != null && animation.Items != null)
                    foreach (var timeline in animation.Items)
                        this.timelineDictionary[timeline.Name] = timeline;
            }
        }

        private readonly Dictionary<string, AnimationTimeline<AnimationKey>> timelineDictionary =
            new Dictionary<string, AnimationTimeline<AnimationKey>>();

        /// <summary>
        /// Sets the local transform of every bone that has a timeline; other bones are left as
        /// they are. Between two keys each translation axis and the rotation follow the later
        /// key's curves (CurveQuad.Default when it has none).
        /// </summary>
        public void ApplyPose(Model model, float time)
        {
            if (model == null || animation == null)
                return;

            foreach (var bone in model.Bones)
            {
                AnimationTimeline<AnimationKey> timeline;
                if (!TryGetTimeline(bone.Names, out timeline) || timeline.Items.Count == 0)
                    continue;

                var maxIndex = timeline.Items.Count - 1;
                var index = timeline[time];
                var previousKey = timeline.Items[(index - 1).Clamp(0, maxIndex)];
                var nextKey = timeline.Items[index.Clamp(0, maxIndex)];

                var rotation = nextKey.Spatial.Value.Real;
                var position = nextKey.Spatial.Position;
                var timeSpan = nextKey.Time - previousKey.Time;
                if (previousKey != nextKey && timeSpan > 0)
                {
                    var amount = (time - previousKey.Time) / timeSpan;
                    var curve = nextKey.CurveQuad ?? CurveQuad.Default;
                    var from = previousKey.Spatial.Position;
                    position.x = Mathf.Lerp(from.x, position.x, curve.XTranslation.Sample(amount));
                    position.y = Mathf.Lerp(from.y, position.y, curve.YTranslation.Sample(amount));
                    position.z = Mathf.Lerp(from.z, position.z, curve.ZTranslation.Sample(amount));
                    rotation = Quaternion.Slerp(previousKey.Spatial.Value.Real, rotation, curve.Rotation.Sample(amount));
                }

                // The rest pose as Model.ResetBones sets it.
                var rest = (bone.ParentIndex < 0) ?
                    bone.BindPose :
                    model.Bones[bone.ParentIndex].InverseBindPose.Value * bone.BindPose;
                bone.Transform.Value = rest * DualQuaternion.CreateFromRotationPosition(rotation, position);
                bone.ValidWorldTransform = false;
            }
        }

        /// <summary>
        /// Looks up the default name first, then the alternative.
        /// </summary>
        public bool TryGetTimeline(Names names, out AnimationTimeline<AnimationKey> timeline)
        {
            timeline = null;
            if (ReferenceEquals(names, null))
                return false;

            if (names.Default != null && timelineDictionary.TryGetValue(names.Default, out timeline))
                return true;

            return names.Alternative != null && timelineDictionary.TryGetValue(names.Alternative, out timeline);
        }
    }
}
