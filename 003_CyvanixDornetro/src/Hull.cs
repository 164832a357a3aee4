/*
 * Holds a named hull with the list of component combinations it offers. It also provides two
 * procedural face animators that run on elapsed time. On each ApplyPose call, MorphEye and
 * MorphBlinker count a timer down. When the timer drops below zero, they draw a new random wait of
 * up to MaximumDuration and start a new target. They then move their weights and write them into
 * whichever optional Morph objects are set.
 */
using System;
using System.Linq;

namespace Cyvanix.Dornetro
{
    public class Hull
    {
        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Each get returns a new array of the 15 non-empty combinations of x, y, z and w. The
        /// order matches x, y, z and w being bits, counting up from 1 to 15.
        /// </summary>
        public static HullComponents[] ValidComponents
        {
            get
            {
                return new[]
                {
                    HullComponents.x,
                    HullComponents.y,
                    HullComponents.xy,
                    HullComponents.z,
                    HullComponents.xz,
                    HullComponents.yz,
                    HullComponents.xyz,
                    HullComponents.w,
                    HullComponents.xw,
                    HullComponents.yw,
                    HullComponents.xyw,
                    HullComponents.zw,
                    HullComponents.xzw,
                    HullComponents.yzw,
                    HullComponents.xyzw
                };
            }
        }
    }

    public class MorphEye
    {
        public TimeSpan Span { get; set; }
        public float Speed { get; set; }
        public float MaximumDuration { get; set; }
        public float HorizontalWeight { get; set; }
        public float VerticalWeight { get; set; }
        public float TargetHorizontalWeight { get; set; }
        public float TargetVerticalWeight { get; set; }
        public Morph LeftMorph { get; set; }
        public Morph RightMorph { get; set; }
        public Morph DownMorph { get; set; }
        public Morph UpMorph { get; set; }

        public Random Random = new Random();

        /// <summary>
        /// Span starts at zero, so the first call with a positive elapsed time already goes
        /// negative and picks a first target.
        /// </summary>
        public MorphEye()
        {
            this.HorizontalWeight = 0f;
            this.VerticalWeight = 0f;
            this.Speed = 0.2f;
            this.MaximumDuration = 4f;    
        }

        public void ApplyPose(TimeSpan elapsedTime)
        {
            Span = Span.Subtract(elapsedTime);

            if (Span.TotalSeconds < 0)
            {
                Span = TimeSpan.FromSeconds(Random.NextDouble() * MaximumDuration);
                // Targets are uniform in [-1, 1). A negative horizontal target drives LeftMorph
                // and a positive one drives RightMorph.
                this.TargetHorizontalWeight = (float)(Random.NextDouble() * 2.0 - 1.0);
                TargetVerticalWeight = (float)(Random.NextDouble() * 2.0 - 1.0);
            }

            // Speed is used as the interpolation amount on every call and is not scaled by
            // elapsedTime, so how fast the eye moves depends on how often this is called.
            this.HorizontalWeight = this.HorizontalWeight.Lerp(this.TargetHorizontalWeight, Speed);
            this.VerticalWeight = this.VerticalWeight.Lerp(this.TargetVerticalWeight, Speed);

            // Each signed weight is split into two non-negative morph weights. For example,
            // HorizontalWeight -0.3 sets LeftMorph to 0.3 and RightMorph to 0.
            if (LeftMorph != null)
                LeftMorph.Weight = Math.Max(0f, -this.HorizontalWeight);

            if (RightMorph != null)
                RightMorph.Weight = Math.Max(0f, this.HorizontalWeight);

            if (DownMorph != null)
                DownMorph.Weight = Math.Max(0f, -this.VerticalWeight);

            if (UpMorph != null)
                UpMorph.Weight = Math.Max(0f, this.VerticalWeight);
        }
    }

    public class MorphBlinker
    {
        public TimeSpan Span { get; set; }
        public float Velocity { get; set; }
        public float Weight { get; set; }

        public float CloseSpeed { get; set; }
        public float OpenSpeed { get; set; }
        public float MaximumDuration { get; set; }
        public Morph Morph { get; set; }
        public Morph EyebrowMorph { get; set; }

        public Random Random = new Random();

        /// <summary>
        /// CloseSpeed and OpenSpeed are weight changes per second with opposite signs. A blink
        /// closes in about 1/30 s and reopens in about 1/12 s.
        /// </summary>
        public MorphBlinker()
        {
            this.Weight = 0f;
            this.CloseSpeed = 30f;
            this.OpenSpeed = -12f;
            this.MaximumDuration = 15f;
        }

        public void ApplyPose(TimeSpan elapsedTime)
        {
            Span = Span.Subtract(elapsedTime);

            // When the wait runs out, a new random interval starts and the lid begins closing.
            if (Span.TotalSeconds < 0)
            {
                Span = TimeSpan.FromSeconds(Random.NextDouble() * MaximumDuration);
                Velocity = CloseSpeed;
            }

            // Once the lid is fully closed while still closing, the direction flips to opening.
            // Velocity then stays negative, and the clamp holds the weight at 0 until the next
            // blink.
            if (Velocity > 0 && Weight >= 1)
            {
                Velocity = OpenSpeed;
            }

            // Velocity is applied over the elapsed seconds and the result is clamped to [0, 1].
            // For example, 0.5 + 30·0.016 = 0.98.
            Weight = (Weight + Velocity * (float)elapsedTime.TotalSeconds).Clamp(0f, 1f);

            if (Morph != null)
                Morph.Weight = Weight;

            // The eyebrow morph receives the same weight as the eyelid.
            if (EyebrowMorph != null)
                EyebrowMorph.Weight = Weight;
        }
    }
}
