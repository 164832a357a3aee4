namespace Cyvanix.Dornetro
{
    /// <summary>
    /// A Class to manage and play sequencer object.
    /// This manages an optimized sequence.
    /// </summary>
    public class AnimationSequencer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AnimationSequencer" /> class.
        /// </summary>
        public AnimationSequencer()
        {
            this.Sequence = new AnimationCompiledSequence();
        }

        /// <summary>
        /// Gets the sequence.
        /// </summary>
        public AnimationCompiledSequence Sequence { get; protected set; }

        /// <summary>
        /// Gets the source sequence.
        /// </summary>
        public AnimationSequence SourceSequence { get; protected set; }

        /// <summary>
        /// Sets the animation sequence.
        /// </summary>
        public void SetAnimationSequence(AnimationSequence sequence, AnimationPlayer player)
        {
            // Compile must run first, because UpdateTransform reads the Offset and Duration it
            // sets. Notes whose Animation is still null are sampled at the rest pose.
            this.SourceSequence = sequence;
            Sequence.Compile(sequence);
            AnimationCompiledSequence.UpdateTransform(player, sequence);
        }

        /// <summary>
        /// Resolves the animations.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="sequence">The sequence.</param>
        public static void ResolveAnimations(Document document, AnimationSequence sequence)
        {
            // Without an animation list, every note's Animation is cleared rather than left from
            // an earlier document.
            if (document.Animations == null)
            {
                foreach (var item in sequence.Notes)
                {
                    item.Animation = null;
                }
                return;
            }

            foreach (var note in sequence.Notes)
            {
                // Takes the first animation whose name matches exactly, or null when none does.
                note.Animation = document.Animations.Find(item => item.Name == note.Name);
            }
        }

        /// <summary>
        /// Gets or sets the time of sequencer.
        /// </summary>
        /// <value>The time.</value>
        public float Time { get; set; }

        /// <summary>
        /// Applies the pose.
        /// </summary>
        /// <param name="player">The player.</param>
        public void ApplyPose(AnimationPlayer player)
        {
            if (Sequence == null)
                return;

            // Time is sequence time, in the same units as the notes' Offset and Duration.
            Sequence.ApplyPose(player, this.Time);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="AnimationSequencer" /> is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        public bool Enabled { get; set; }
    }
}
