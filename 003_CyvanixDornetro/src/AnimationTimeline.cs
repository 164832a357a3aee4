/*
 * Stores a named list of keyframes and writes a key at a given time, either replacing a nearby key
 * or inserting a new one. The indexer asks a TimeIndexer for the slot that matches a time. Set
 * then overwrites a key whose time lies within 0.00001 of that slot, or inserts the new key there.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Cyvanix.Dornetro
{
    public class AnimationTimeline<T>
        where T : TimeKey
    {
        private readonly TimeIndexer<T> indexer = new TimeIndexer<T>();

        public string Name { get; set; }

        public List<T> Items { get; set; }

        [XmlIgnore]
        public int this[float time] { get { return indexer.GetIndex(this.Items, time); } }

        public void Set(float time, T value)
        {
            var index = this[time];

            if (Items.HasInRange(index))
            {
                if (Math.Abs(Items[index].Time - time) < 0.00001f)
                {
                    Items[index] = value;
                    return;
                }
            }

            // A key one slot earlier with a time inside the same tolerance is also replaced, so no
            // neighbouring key is added beside it.
            if (Items.HasInRange(index - 1))
            {
                if (Math.Abs(Items[index - 1].Time - time) < 0.00001f)
                {
                    Items[index - 1] = value;
                    return;
                }
            }

            Items.Insert(index, value);
        }
    }
}
