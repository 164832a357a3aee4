/*
 * Returns, for a playback time, the last note in an offset-ordered list whose offset is at or
 * before that time, starting the search from the previous answer's position.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Cyvanix.Dornetro
{
    public class AnimationCompiledTrack
    {
        /// <summary>
        /// Gets the <see cref="AnimationNote" /> with the specified time.
        /// </summary>
        /// <value>The time.</value>
        public AnimationNote this[float time]
        {
            // Steps back past notes starting at or after time, then forward past those at or
            // before it. Offsets 0, 3, 6 with time 4 give the note at 3; a time before 0 gives
            // null.
            get
            {
                if (Notes == null)
                    return null;

                index = Math.Min(index, Notes.Count - 1);
                while (index >= 0)
                {
                    if (Notes[index].Offset < time)
                        break;
                    --index;
                }
                index = Math.Max(0, index);
                while (index < Notes.Count)
                {
                    if (Notes[index].Offset > time)
                        break;
                    ++index;
                }
                --index;

                if (index < 0 || index >= Notes.Count)
                    return null;
                return Notes[index];
            }
        }

        private int index;
        public List<AnimationNote> Notes = new List<AnimationNote>();
    }
}
