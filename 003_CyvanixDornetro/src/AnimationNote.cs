using System;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// How a note blends into the next one. Linear is the same blend as Lerp.
    /// </summary>
    public enum AnimationBlend
    {
        Lerp,
        Linear = Lerp,
    }

    /// <summary>
    /// The cross-fade at the end of a note: for Duration seconds it blends into the next note.
    /// </summary>
    public class AnimationFade
    {
        public float Duration { get; set; }

        public AnimationBlend Blend { get; set; }
    }

    /// <summary>
    /// One clip placed in a sequence. AnimationCompiledSequence.Compile sets Index and Offset, and
    /// UpdateTransform sets Transform, the placement that carries the previous notes' movement.
    /// </summary>
    public class AnimationNote
    {
        public AnimationNote()
        {
            Transform = DualQuaternion.Identity;
            Fade = new AnimationFade();
        }

        /// <summary>
        /// Position in the source sequence.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Name of the animation, resolved by AnimationSequencer.ResolveAnimations.
        /// </summary>
        public string Name { get; set; }

        public Animation Animation { get; set; }

        /// <summary>
        /// Sequence time at which the note begins.
        /// </summary>
        public float Offset { get; set; }

        /// <summary>
        /// Clip time played at Offset.
        /// </summary>
        public float Start { get; set; }

        public float Duration { get; set; }

        /// <summary>
        /// The part of the note before the next one starts: Duration less the fade, which Compile
        /// limits to half the duration.
        /// </summary>
        public float MainDuration
        {
            get { return Duration - Math.Min(Duration * 0.5f, Fade.Duration); }
        }

        /// <summary>
        /// Facing in steps of 45 degrees, see AnimationCompiledSequence.CreateRotationFromAngleIndex.
        /// </summary>
        public int AngleIndex { get; set; }

        public RefDualQuaternion Transform { get; set; }

        public AnimationFade Fade { get; set; }

        public MoveContext MoveContext { get; set; }

        /// <summary>
        /// This note's share of the pose at time: 1 until its fade begins, falling to 0 at its end,
        /// and null once the note has ended.
        /// </summary>
        public float? GetWeight(float time)
        {
            var end = Offset + Duration;
            if (time >= end)
            {
                return null;
            }
            if (time <= end - Fade.Duration)
            {
                return 1;
            }
            return (end - time) / Fade.Duration;
        }
    }
}
