/*
 * Each frame in Update, the player's Progress is passed through lambdas that write it into the
 * attached Slider's value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Cyvanix.Dornetro
{
    [RequireComponent(typeof(Slider))]
    public class MediaProgressSlider : MonoBehaviour
    {
        public UniversalMediaPlayer Player;

        private Slider slider;

        private void Start()
        {
            slider = this.GetComponent<Slider>();
        }

        private void Update()
        {
            this.Player._(i => i.Progress._(p => this.slider._(s => s.value = p)));
        }
    }
}
