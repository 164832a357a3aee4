/*
 * Turns an authored note list into two alternating playback tracks and lays the notes out in time
 * so that each one overlaps the next by its fade. It then poses a model at a given time, either by
 * sampling one note or by blending two. Compile must run before ApplyPose, because ApplyPose reads
 * the track lists that Compile fills. The static UpdateTransform pass uses the offsets Compile
 * wrote to chain each note's placement onto the previous one, by sampling a spine bone at the
 * join. ApplyPose then premultiplies that placement onto the root bones.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// A compiled animation sequence optimized for play.
    /// </summary>
    /// <remarks>This class doesn't know the meshes or any instance scene object.</remarks>
    public class AnimationCompiledSequence
    {
        /// <summary>
        /// Scratch poses reused by every Lerp blend in ApplyPose; ReadFrom resizes them to the
        /// model's bone count.
        /// </summary>
        private Pose pose0 = new Pose();
        private Pose pose1 = new Pose();
        /// <summary>
        /// Notes alternate between these two tracks, so two consecutive notes, which overlap during
        /// a fade, land in different tracks and can both be found at one time.
        /// </summary>
        private readonly List<AnimationCompiledTrack> Tracks = new List<AnimationCompiledTrack>
        {
            new AnimationCompiledTrack(),
            new AnimationCompiledTrack(),
        };

        /// <summary>
        /// Compiles the specified source sequence into the tracks of this instance.
        /// </summary>
        /// <param name="source">The source sequence.</param>
        public void Compile(AnimationSequence source)
        {
            // Clearing first lets Compile run again on the same instance without notes from an
            // earlier source staying playable.
            foreach (var item in this.Tracks)
            {
                item.Notes.Clear();
            }

            // Assign the indices.
            for (int i = 0; i < source.Notes.Count; i++)
            {
                // Index records authored order; ApplyPose uses it to tell which of the two tracks'
                // notes comes first.
                source.Notes[i].Index = i;
            }

            // Assign each track.
            float offset = 0;
            int track = 0;
            for (int i = 0; i < source.Notes.Count; i++)
            {
                var note = source.Notes[i];
                note.Offset = offset;

                // Even-numbered notes go to track 0 and odd-numbered notes to track 1.
                this.Tracks[track].Notes.Add(note);
                note.Duration = Math.Max(0, note.Duration);
                // With a non-negative fade, this leaves the smaller of half the duration and the
                // fade, so a fade never exceeds half its note.
                note.Fade.Duration = Helper.Clamp(note.Duration * 0.5f, 0, note.Fade.Duration);

                track = 1 - track;

                // The Min term equals the capped fade, so the next note starts one fade before
                // this one ends: duration 2 with fade 0.5 advances the offset by 1.5.
                offset += Math.Max(0, note.Duration) - Math.Min(note.Duration * 0.5f, note.Fade.Duration);
            }

            // Calculate duration.
            if (source.Notes.Count > 0)
            {
                // Adding the last fade back makes the total end where the last note ends. For
                // example, notes of 2 (fade 0.5) and 1 (fade 0.4) start at 0 and 1.5; the loop
                // leaves 2.1, and the total is 2.5.
                offset += source.Notes[source.Notes.Count - 1].Fade.Duration;
            }

            source.Duration = offset;
        }

        /// <summary>
        /// Updates the transform.
        /// </summary>
        /// <param name="player">The player.</param>
        /// <param name="source">The source.</param>
        public static void UpdateTransform(AnimationPlayer player, AnimationSequence source)
        {
            AnimationNote previous = null, current = null;
            int i = 0;
            // Notes are visited in order because each call reads the previous note's Transform,
            // which this loop set one step earlier; the first note's Transform is not changed
            // here.
            for (; i < source.Notes.Count; i++)
            {
                current = source.Notes[i];

                UpdateTransform(player, previous, current);

                previous = current;
            }
        }

        /// <summary>
        /// Gets the index of the angle.
        /// </summary>
        /// <param name="translation">The translation.</param>
        /// <returns></returns>
        public static int GetAngleIndex(Vector3 translation)
        {
            // The angle is measured from -z towards +x and split into 16 sectors of 22.5 degrees.
            // Adding 16 and masking with 15 wraps negative values into 0..15. (1,0,0) gives 90/22.5
            // + 16 = 20, so index 4; (-1,0,0) gives 12.
            var angle = (float)Math.Atan2(translation.x, -translation.z);
            // Atan2 gives -180..180 degrees, so the sum stays in 8..24 and the int cast truncates
            // like a floor before the mask.
            return (int)(Helper.ToDegrees(angle) / 22.5f + 16) & 15;
        }

        /// <summary>
        /// Creates the rotation from angle index.
        /// </summary>
        /// <param name="angleIndex">Index of the angle.</param>
        /// <returns></returns>
        public static Quaternion CreateRotationFromAngleIndex(int angleIndex)
        {
            // (angleIndex + 1) >> 1 merges pairs of 22.5-degree sectors into 45-degree steps about
            // the up axis: indices 3 and 4 both give 2, a -90 degree turn, and index 0 gives no
            // turn.
            return QuaternionHelper.CreateFromAxisAngle(Vector3Helper.Up, Helper.ToRadians((angleIndex + 1 >> 1) * -45));
        }

        /// <summary>
        /// Places current so that its horizontal spine start continues from where previous ended,
        /// then turns it by its own angle index. Without a Spine bone, the note gets the identity
        /// transform.
        /// </summary>
        private static void UpdateTransform(AnimationPlayer player, AnimationNote previous, AnimationNote current)
        {
            if (previous == null)
                return;

            var spineBone = player.Model.Bones.Find(item => item.Names.Default == "Spine");
            if (spineBone == null)
            {
                current.Transform.Value = DualQuaternion.Identity;
                return;
            }

            // previous.Duration + previous.Offset samples the previous note's last frame, and
            // current.Offset samples the current note's first frame, once
            // ApplyPoseWithoutNoteTransform subtracts the offset.
            ApplyPoseWithoutNoteTransform(player, previous.Duration + previous.Offset, previous);
            player.Model.UpdateBones();
            var previousEnd = spineBone.WorldTransform.Value;

            ApplyPoseWithoutNoteTransform(player, current.Offset, current);
            player.Model.UpdateBones();
            var currentStart = spineBone.WorldTransform.Value;

            var previousPosition = Helper.Translation(previousEnd.AsMatrix);
            var currentPosition = Helper.Translation(currentStart.AsMatrix);
            // Height is dropped, and the spine rotation is replaced next, so only the ground-plane
            // drift of the spine carries into the next note.
            previousPosition.y = 0;
            currentPosition.y = 0;

            previousEnd = DualQuaternion.CreateFromRotationPosition(CreateRotationFromAngleIndex(0), previousPosition);
            currentStart = DualQuaternion.CreateFromRotationPosition(CreateRotationFromAngleIndex(0), currentPosition);

            // Both ends use the index-0 rotation, so inverse(currentStart)·previousEnd reduces to
            // the spine's positional offset between the two samples.
            DualQuaternion inverted, result;
            DualQuaternion.Invert(ref currentStart, out inverted);
            DualQuaternion.Multiply(ref inverted, ref previousEnd, out result);

            // Only the previous note's position, not its rotation, is kept; the current note's own
            // angle index supplies the heading.
            current.Transform.Value =
                DualQuaternion.CreateFromPosition(previous.Transform.Position) *
                DualQuaternion.CreateFromRotation(CreateRotationFromAngleIndex(current.AngleIndex)) *
                result;
        }

        /// <summary>
        /// Resets the model, then samples the note's clip for both skeleton and morphs at clip time
        /// time - Offset + Start: offset 1.5, start 0.2 and time 2.0 sample 0.7. A note with no
        /// animation leaves the reset pose.
        /// </summary>
        private static void ApplyPoseWithoutNoteTransform(AnimationPlayer player, float time, AnimationNote note)
        {
            player.Model.ResetBones();
            if (note.Animation != null)
            {
                player.AnimationSampler.Animation = note.Animation;
                player.MorphSampler.Animation = note.Animation;

                var position = time - note.Offset + note.Start;

                player.AnimationSampler.ApplyPose(player.Model, position);
                player.MorphSampler.ApplyPose(player.Model, position);
            }
        }

        /// <summary>
        /// Root bones, those with a negative ParentIndex, get the note's placement premultiplied
        /// and their world transform marked stale, so that UpdateBones recomputes them.
        /// </summary>
        private static void ApplyPose(AnimationPlayer player, float time, AnimationNote note)
        {
            ApplyPoseWithoutNoteTransform(player, time, note);

            foreach (var item in player.Model.Bones)
            {
                if (item.ParentIndex < 0)
                {
                    DualQuaternion.Multiply(ref note.Transform.Value, ref item.Transform.Value, out item.Transform.Value);
                    item.ValidWorldTransform = false;
                }
            }

            player.Model.UpdateBones();
        }

        /// <summary>
        /// Applies the pose.
        /// </summary>
        /// <param name="player">The player.</param>
        /// <param name="time">The time.</param>
        public void ApplyPose(AnimationPlayer player, float time)
        {
            // Each track yields its latest note starting at or before time, which gives at most
            // two overlapping notes.
            AnimationNote note0 = this.Tracks[0][time], note1 = this.Tracks[1][time];

            if (note0 == null)
            {
                note0 = note1;
            }
            if (note0 == null)
            {
                return;
            }
            // If only track 1 has a note, both variables hold it. The swap puts the earlier
            // authored note in note0, whose fade decides the blend.
            if (note1 != null && note0.Index > note1.Index)
            {
                Helper.Swap(ref note0, ref note1);
            }

            // When the earlier note yields no weight, the later note is applied alone; with a
            // single note there is nothing to blend.
            var weight = note0.GetWeight(time);
            if (weight == null && note1 != null)
            {
                ApplyPose(player, time, note1);
                return;
            }
            if (note1 == null)
            {
                ApplyPose(player, time, note0);
                return;
            }

            // Both notes are sampled into the scratch poses, then Pose.Lerp writes the blend into
            // the bones, with the later note's pose as the first operand and the earlier note's
            // weight as the amount.
            switch (note0.Fade.Blend)
            {
                case AnimationBlend.Lerp:
                    ApplyPose(player, time, note0);
                    pose0.ReadFrom(player.Model);
                    ApplyPose(player, time, note1);
                    pose1.ReadFrom(player.Model);
                    Pose.Lerp(pose1, pose0, weight.Value, player.Model);
                    break;
            }
        }
    }
}
