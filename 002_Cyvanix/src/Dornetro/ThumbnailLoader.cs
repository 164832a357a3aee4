/*
 * Refreshes queued buttons one at a time, in the order they were added, with a pause after each
 * step. At 0.1 seconds this is at most ten buttons a second. The loop runs only while the
 * component is enabled. Clear drops every pending button, and a button joined twice is refreshed
 * twice.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Cyvanix.Dornetro
{
    public class ThumbnailLoader : MonoBehaviour
    {
        List<AspectButton> queue = new List<AspectButton>();
        Coroutine routine;
        public float WaitForSecondsPerItem = .1f;

        public void Clear()
        {
            queue.Clear();
        }

        void OnEnable()
        {
            routine = StartCoroutine(Coroutine());
        }

        void OnDisable()
        {
            StopCoroutine(routine);
        }

        IEnumerator Coroutine()
        {
            while (true)
            {
                if (queue.Count > 0)
                {
                    Load(queue[0]);
                    // The refresh comes before the removal, so the button is still in the queue
                    // while it refreshes.
                    queue.RemoveAt(0);
                }
                yield return new WaitForSeconds(WaitForSecondsPerItem);
            }
        }

        public void Join(AspectButton button)
        {
            queue.Add(button);
        }

        void Load(AspectButton button)
        {
            button.Refresh();
        }
    }
}
