/*
 * Keeps a play/pause toggle in step with a UniversalMediaPlayer. It listens to StateChanged and
 * PreprocessChanged and redraws the button on each one. On click, it stops any pending
 * preprocessing before toggling playback. RefreshPlayButton runs from Start, from both events and
 * at the end of Click, so the sprite and the interactable flag are always set in one place.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Cyvanix.Dornetro
{
    [RequireComponent(typeof(Button))]
    public class MediaPlayButton : MonoBehaviour, IPointerClickHandler
    {
        public UniversalMediaPlayer Player;
        public Sprite Play;
        public Sprite Pause;

        public Button Button { get; protected set; }


        private bool IsActuallyPlaying
        {
            get
            {
                return this.Player.State == MediaPlayerState.Playing;
            }
        }

        private void RefreshPlayButton()
        {
            Button.gameObject.SetActive(false);

            Button.interactable = Player.CurrentItem != null && !Player.PreprocessingToPlay;

            // Pause shows only when the button is usable and the state is Playing; for example,
            // Playing while preprocessing still shows Play because interactable is false.
            Button.image.sprite = Button.interactable && IsActuallyPlaying ?  Pause : Play;

            Button.gameObject.SetActive(true);
        }

        private void Start()
        {
            Button = this.GetComponent<Button>();

            Player.StateChanged += RefreshPlayButton;
            Player.PreprocessChanged += RefreshPlayButton;

            this.RefreshPlayButton();
        }

        private void OnDestroy()
        {
            Player.StateChanged -= RefreshPlayButton;
            Player.PreprocessChanged -= RefreshPlayButton;
        }

        public void Click()
        {
            if (Player.PreprocessingToPlay)
            {
                Player.StopPreprocess();
            }

            // Paused and Stopped both resume with Play; any other state falls through, and only
            // the refresh runs.
            switch (Player.State)
            {
                case MediaPlayerState.Playing:
                    Player.Pause();
                    break;

                case MediaPlayerState.Paused:
                    Player.Play();
                    break;

                case MediaPlayerState.Stopped:
                    Player.Play();
                    break;
            }

            this.RefreshPlayButton();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (this.Button._(i => i.interactable, true)) {
                Click ();
            }
        }
    }
}
