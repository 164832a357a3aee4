namespace Cyvanix.Dornetro
{
    /// <summary>
    /// A dance: notes played one after another with cross-fades. RepeatStart and RepeatEnd bound
    /// the part that is looped while the music goes on.
    /// </summary>
    public class AnimationSequence : Element
    {
        private readonly AnimationCompiledSequence compiled = new AnimationCompiledSequence();

        public ObservableCollection<AnimationNote> Notes { get; set; }

        /// <summary>
        /// Length in seconds, set by Compile.
        /// </summary>
        public float Duration { get; set; }

        public float RepeatStart { get; set; }

        public float RepeatEnd { get; set; }

        public MoveContext MoveContext { get; set; }

        /// <summary>
        /// Sets each note's Index and Offset and this sequence's Duration.
        /// </summary>
        public void Compile()
        {
            compiled.Compile(this);
        }

        /// <summary>
        /// Makes the last note, up to where the next one would start, the repeated part.
        /// </summary>
        public void SetRepeatFromLastNote()
        {
            Compile();
            var note = Notes[Notes.Count - 1];
            RepeatStart = note.Offset;
            RepeatEnd = note.Offset + note.MainDuration;
        }

        /// <summary>
        /// Poses the player's model at the end of the sequence, note transforms included, and
        /// returns the world transform of the bone named "Spine" (identity without one). Compile
        /// and UpdateTransform must have run.
        /// </summary>
        public DualQuaternion GetSpineLastWorldTransform(AnimationPlayer player)
        {
            compiled.ApplyPose(player, Duration);
            var spineBone = player.Model.Bones.Find(item => item.Names.Default == "Spine");
            return spineBone == null ? DualQuaternion.Identity : spineBone.WorldTransform.Value;
        }
    }
}
