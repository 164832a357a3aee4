/*
 * Drives morph weights from an animation's morph timelines. Setting Animation rebuilds a
 * dictionary from timeline name to timeline. ApplyPose looks up each model morph by its default
 * name, then by its alternative name, and sets the morph's weight by linear interpolation between
 * the keys on either side of the time.
 */
using System.Collections.Generic;

namespace Cyvanix.Dornetro
{
    public class MorphSampler
    {
        private Animation animation;
        public Animation Animation
        {
            get { return animation; }
            set
            {
                this.animation = value;

                // The dictionary is cleared even when the value is null. Add throws
                // ArgumentException if two timelines share a name.
                this.timelineDictionary.Clear();

                if (this.animation != null && animation.MorphItems != null)
                    foreach (var timeline in animation.MorphItems)
                        this.timelineDictionary.Add(timeline.Name, timeline);
            }
        }

        private readonly Dictionary<string, AnimationTimeline<MorphKey>> timelineDictionary =
            new Dictionary<string, AnimationTimeline<MorphKey>>();

        public void ApplyPose(Model model, float time)
        {   
            if (model == null || animation == null)
                return;

            foreach (var morph in model.Morphs)
            {
                AnimationTimeline<MorphKey> timeline;
                if (TryGetTimeline(morph, out timeline))
                {
                    // Morphs without a timeline, or with an empty one, keep their current weight.
                    var maxIndex = timeline.Items.Count - 1;
                    if (maxIndex >= 0)
                    {
                        var index = timeline[time];
                        // Clamping makes times before the first key or after the last key use that
                        // end key alone. Example: keys at time 0 with weight 0 and time 10 with
                        // weight 1; if the indexer returns 1 for time 5, timeOffset is 0.5 and the
                        // weight is 0.5.
                        var previousKey = timeline.Items[(index - 1).Clamp(0, maxIndex)];
                        var nextKey = timeline.Items[index.Clamp(0, maxIndex)];

                        float weight;
                        // This compares references: the same key on both sides means no
                        // interpolation is needed.
                        if (previousKey == nextKey)
                            weight = nextKey.Weight;
                        else
                        {
                            var timeOffset = (time - previousKey.Time) / (nextKey.Time - previousKey.Time);

                            weight = previousKey.Weight.Lerp(nextKey.Weight, timeOffset);
                        }

                        morph.Weight = weight;
                    }
                }
            }
        }

        public bool TryGetTimeline(Morph morph, out AnimationTimeline<MorphKey> timeline)
        {
            // The default name is tried before the alternative name. A null name is skipped
            // because Dictionary.TryGetValue throws on a null key.
            if (morph.Names.Default != null)
                if (timelineDictionary.TryGetValue(morph.Names.Default, out timeline))
                    return true;

            if (morph.Names.Alternative != null)
                if (timelineDictionary.TryGetValue(morph.Names.Alternative, out timeline))
                    return true;

            timeline = null;

            return false;
        }
    }
}
