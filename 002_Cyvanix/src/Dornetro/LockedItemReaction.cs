/*
 * Handles a click on a locked item by unlocking the button in its list view; derived classes may
 * override this.
 */
using UnityEngine;

namespace Cyvanix.Dornetro
{
	public class LockedItemReaction : MonoBehaviour
    {
        public virtual void Click(AspectListView view, AspectButton button)
        {
            view.Unlock(button);
        }
    }
}
