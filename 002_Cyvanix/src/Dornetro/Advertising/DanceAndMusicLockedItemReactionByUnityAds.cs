/*
 * Unlocks a locked list item only when the InterstitialUnityAds on the same object reports true.
 * If that component is missing, this._ takes the second branch and unlocks at once.
 */
using UnityEngine;

namespace Cyvanix.Dornetro.Advertising {
	[RequireComponent(typeof(InterstitialUnityAds))]
	public class DanceAndMusicLockedItemReactionByUnityAds : LockedItemReaction {
		public InterstitialUnityAds InterstitialUnityAds { get; protected set; }
		
		private void Start() {
			InterstitialUnityAds = GetComponent<InterstitialUnityAds>();
		}

		public override void Click(AspectListView view, AspectButton button) {
			this._(InterstitialUnityAds, i => {
                i.BeginShow(result => {
                    if (result) {
                        view.Unlock(button);
                    }
                });
            }, () => {
                view.Unlock(button);
            });
		}
	}
}
