using System;
using System.Collections.Generic;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// A key of an animation timeline, placed at Time seconds.
    /// </summary>
    public interface TimeKey
    {
        float Time { get; }
    }

    /// <summary>
    /// Finds keys in a time-ordered list, starting from the previous result so that the nearby
    /// times of consecutive frames scan few keys.
    /// </summary>
    public class TimeIndexer<T>
        where T : TimeKey
    {
        private int index;

        /// <summary>
        /// Returns the index of the first key at or after time, or Count when there is none.
        /// </summary>
        public int GetIndex(List<T> items, float time)
        {
            index = Math.Max(0, Math.Min(index, items.Count));
            while (index > 0 && items[index - 1].Time >= time)
            {
                --index;
            }
            while (index < items.Count && items[index].Time < time)
            {
                ++index;
            }
            return index;
        }
    }
}
