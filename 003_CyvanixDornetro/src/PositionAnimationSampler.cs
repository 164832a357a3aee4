/*
 * Samples position timelines of an animation for a model. Setting Animation rebuilds a dictionary
 * from timeline name to timeline. ApplyPose hands the model and time to an
 * IPositionAnimationBuilder. TryGetTimeline and the static Interpolate provide lookup by name and
 * Catmull-Rom sampling between keys.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Cyvanix.Dornetro
{
    public class PositionAnimationSampler
    {
        private Animation animation;
        public Animation Animation
        {
            get { return animation; }
            set
            {
                animation = value;

                // The dictionary is rebuilt only for a non-null value, so assigning null leaves
                // the earlier entries in place.
                if (animation != null)
                {
                    timelineDictionary.Clear();

                    if (animation.PositionItems != null)
                        foreach (var timeline in animation.PositionItems)
                            timelineDictionary.Add(timeline.Name, timeline);
                }
            }
        }       

        private readonly Dictionary<string, AnimationTimeline<PositionAnimationKey>> timelineDictionary =
            new Dictionary<string, AnimationTimeline<PositionAnimationKey>>();

        public bool TryGetTimeline(string name, out AnimationTimeline<PositionAnimationKey> timeline)
        {
            // A null or empty name returns false without a lookup.
            if (!String.IsNullOrEmpty(name))
                if (timelineDictionary.TryGetValue(name, out timeline))
                    return true;

            timeline = null;
            return false;
        }

        public void ApplyPose(Model model, float time)
        {
            if (model == null || animation == null)
                return;

            if (Builder == null) // Not initialized yet
                return;

            Builder.ApplyPose(this, model, time);
        }

        public static Vector3 Interpolate(AnimationTimeline<PositionAnimationKey> timeline, float time)
        {
            var maxIndex = timeline.Items.Count - 1;

            // An empty timeline yields zero.
            if (maxIndex < 0)
                return Vector3Helper.Zero;

            var index = timeline[time];
            var previousKey = timeline.Items[(index - 1).Clamp(0, maxIndex)];
            var nextKey = timeline.Items[index.Clamp(0, maxIndex)];

            var position = Vector3.zero;

            // The same key on both sides happens when the index is clamped at either end, and that
            // key's position is returned unchanged.
            if (previousKey == nextKey)
                position = nextKey.Position;
            else
            {
                // The four Catmull-Rom points are the keys on either side of the time plus one
                // more key beyond each, clamped so edge segments reuse an end key. With keys 0..3
                // and index 1, the points are keys 0, 0, 1 and 2.
                var keyBeforePrevious = timeline.Items[(index - 2).Clamp(0, maxIndex)];
                var keyAfterNext = timeline.Items[(index + 1).Clamp(0, maxIndex)];

                var timeSpan = nextKey.Time - previousKey.Time;
                // timeOffset is the fraction of the way from the previous key to the next, or 0
                // when both keys share a time. Keys at 2 and 4 with time 3 give 0.5.
                var timeOffset = timeSpan == 0 ? 0 : (time - previousKey.Time) / timeSpan;

                Helper.CatmullRom(ref keyBeforePrevious.Position.Value, ref previousKey.Position.Value, ref nextKey.Position.Value, ref keyAfterNext.Position.Value, timeOffset, out position);
            }

            return position;
        }

        public IPositionAnimationBuilder Builder { get; set; }

        public void WritePointsTo(List<PointDrawerVertex> list, float scale)
        {
            // Drawing is delegated to Builder, so Builder must be set before this is called.
            Builder.WritePointsTo(list, scale);
        }
    }
}
