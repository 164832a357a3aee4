using System.Collections.Generic;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// A clip: bone timelines (Items), morph timelines (MorphItems) and position timelines
    /// (PositionItems), each named after the bone, morph or point it drives.
    /// </summary>
    public class Animation : Element
    {
        /// <summary>
        /// Length in seconds.
        /// </summary>
        public float Duration { get; set; }

        /// <summary>
        /// Where the dance generator may use this clip.
        /// </summary>
        public MoveContext MoveContext { get; set; }

        public List<AnimationTimeline<AnimationKey>> Items { get; set; }

        public List<AnimationTimeline<MorphKey>> MorphItems { get; set; }

        public List<AnimationTimeline<PositionAnimationKey>> PositionItems { get; set; }
    }
}
