/*
 * Shows and cycles the repeat mode stored on the player's playlist. RepeatStyle reads and writes
 * Player.Playlist.RepeatStyle directly, so the mode lives on the playlist rather than on this
 * button. Refresh maps that mode to one of three sprites. The sprite is set only in Start and
 * after each click, because no player event is subscribed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Cyvanix.Dornetro
{
    [RequireComponent(typeof(Button))]
    public class MediaRepeatButton : MonoBehaviour, IPointerClickHandler
    {
        public UniversalMediaPlayer Player;
        public Sprite RepeatDisabled;
        public Sprite RepeatOne;
        public Sprite RepeatAll;

        private Button button;

        /// <summary>
        /// Any component sharing the same playlist sees the change made here.
        /// </summary>
        public MediaRepeatStyle RepeatStyle {
            get {
                    return Player.Playlist.RepeatStyle;
            }
            set {
                    Player.Playlist.RepeatStyle = value;
            }
        }
            
        private void Start()
        {
            button = this.GetComponent<Button>();

            this.Refresh();
        }

        public void Refresh()
        {
            switch (RepeatStyle)
            {
                case MediaRepeatStyle.Disabled:
                    button.image.sprite = RepeatDisabled;
                    break;

                case MediaRepeatStyle.AllTracks:
                    button.image.sprite = RepeatAll;
                    break;

                case MediaRepeatStyle.OneTrack:
                    button.image.sprite = RepeatOne;
                    break;
            }
        }

        public void ClickRepeatButton()
        {
            // Cycles Disabled, AllTracks, OneTrack, then back to Disabled; a value outside these
            // three leaves both the style and the sprite unchanged.
            switch (RepeatStyle)
            {
                case MediaRepeatStyle.Disabled:
                        RepeatStyle = MediaRepeatStyle.AllTracks;
                    break;

                case MediaRepeatStyle.AllTracks:
                        RepeatStyle = MediaRepeatStyle.OneTrack;
                    break;

                case MediaRepeatStyle.OneTrack:
                        RepeatStyle = MediaRepeatStyle.Disabled;
                    break;
            }

            this.Refresh();
        }

        public void OnPointerClick(PointerEventData eventData) {
            ClickRepeatButton ();
        }
    }
}
