using UnityEngine;

namespace Cyvanix.Dornetro.Advertising {
	[RequireComponent(typeof(InterstitialLauncherWithInMobi))]
	public class DanceAndMusicLockedItemReaction : LockedItemReaction {
        public InterstitialLauncherWithInMobi InterstitialLauncherWithInMobi { get; protected set; }

		private void Start() {
			InterstitialLauncherWithInMobi = GetComponent<InterstitialLauncherWithInMobi>();
		}

		/// <summary>
		/// With a launcher present, the item unlocks only when BeginShow reports true. The second
		/// branch, which this._ runs when the launcher is missing, unlocks it right away.
		/// </summary>
		public override void Click(AspectListView view, AspectButton button) {
			// Ad cancelled, failed or too short leaves the item locked.
			this._(InterstitialLauncherWithInMobi, i => {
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
