/*
 * Drives a back button for a UniversalMediaPlayer's folder navigation. While folders remain, it
 * steps up one folder; at the root, it can pass the click on to a PlaylistSwitcher instead. Its
 * interactable state is recomputed on each PlaylistChanged event and after its own back step.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Cyvanix.Dornetro
{
    [RequireComponent(typeof(Button))]
    public class MediaBackFolderButton : MonoBehaviour, IPointerClickHandler
    {
        public UniversalMediaPlayer Player;
        public PlaylistSwitcher PlaylistSwitcher;
        /// <summary>
        /// When true, the button stays interactable at the root folder, and a click there goes to
        /// PlaylistSwitcher instead of the player.
        /// </summary>
        public bool CanClosePlaylistFromRootFolder;

        private Button button;

        private void Refresh() {
            button.gameObject.SetActive(false);
            button.interactable = Player.CanGoBackFolder || CanClosePlaylistFromRootFolder;
            button.gameObject.SetActive(true);
        }

        private void Start()
        {
            button = this.GetComponent<Button>();

            Player.PlaylistChanged += Refresh;
            this.Refresh();
        }

        private void OnDestroy()
        {
            Player.PlaylistChanged -= Refresh;
        }

        public void Click() {
            if (Player.Folders.Count > 0) {
                Player.GoBackFolder();
                this.Refresh();
            } else if (CanClosePlaylistFromRootFolder) {
                this.PlaylistSwitcher._ (i => i.Click ());
            }
        }

        public void OnPointerClick(PointerEventData eventData) {
            Click ();
        }
    }
}
