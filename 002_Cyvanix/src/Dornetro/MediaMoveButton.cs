/*
 * Moves the player's current track by a fixed Step on each click. The button is interactable only
 * while Player.Playlist.CanMove holds, and it refreshes on PlaylistChanged and after every move.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Cyvanix.Dornetro
{
    [RequireComponent(typeof(Button))]
    public class MediaMoveButton : MonoBehaviour, IPointerClickHandler
    {
        public UniversalMediaPlayer Player;
        /// <summary>
        /// Offset handed unchanged to MoveTrack on every click; this component puts no limit on its
        /// value.
        /// </summary>
        public int Step;

        private Button button;

        private void Start()
        {
            button = this.GetComponent<Button>();

            this.Refresh();

            Player.PlaylistChanged += Refresh;
        }

        private void OnDestroy()
        {
            Player.PlaylistChanged -= Refresh;
        }

        public void Refresh() {
            this.button.gameObject.SetActive (false);
            this.button.interactable = Player.Playlist.CanMove;
            this.button.gameObject.SetActive (true);
        }

        public void Click() {
            Player.MoveTrack (this.Step,false,true);
            Refresh ();
        }

        public void OnPointerClick(PointerEventData eventData) {
            Click ();
        }
    }
}
