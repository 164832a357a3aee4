using System;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Plays animations on a model: the enabled sequencer, or else the samplers' animations, at
    /// Time; then the eye and blink morphers.
    /// </summary>
    public class AnimationPlayer
    {
        public Model Model { get; set; }

        /// <summary>
        /// Play time in seconds; Update advances it.
        /// </summary>
        public float Time { get; set; }

        public bool IsPlaying { get; set; }

        public AnimationSampler AnimationSampler { get; set; }

        public MorphSampler MorphSampler { get; set; }

        public AnimationSequencer Sequencer { get; set; }

        public MorphEye MorphEye { get; set; }

        public MorphBlinker MorphWinker { get; set; }

        /// <summary>
        /// Advances Time by elapsedTime and poses the model at the new time, then runs the
        /// morphers for morphElapsedTime. A bone animation is sampled over the rest pose, so bones
        /// it does not drive stay at rest.
        /// </summary>
        public void Update(float elapsedTime, float morphElapsedTime)
        {
            if (Model == null)
                return;

            Time += elapsedTime;

            if (Sequencer != null && Sequencer.Enabled)
            {
                Sequencer.Time = Time;
                Sequencer.ApplyPose(this);
            }
            else
            {
                if (AnimationSampler != null && AnimationSampler.Animation != null)
                {
                    Model.ResetBones();
                    AnimationSampler.ApplyPose(Model, Time);
                    Model.UpdateBones();
                }
                if (MorphSampler != null)
                {
                    MorphSampler.ApplyPose(Model, Time);
                }
            }

            UpdateMorphers(morphElapsedTime);
        }

        /// <summary>
        /// Moves the eyes and blinks by elapsedTime seconds.
        /// </summary>
        public void UpdateMorphers(float elapsedTime)
        {
            var elapsed = TimeSpan.FromSeconds(elapsedTime);
            if (MorphEye != null)
                MorphEye.ApplyPose(elapsed);
            if (MorphWinker != null)
                MorphWinker.ApplyPose(elapsed);
        }
    }
}
