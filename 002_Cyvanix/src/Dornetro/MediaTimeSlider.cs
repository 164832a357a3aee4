using UnityEngine;

using UnityEngine.EventSystems;
using UnityEngine.UI;

using FRS = Cyvanix.Dornetro;

namespace Cyvanix.Dornetro
{
	/// <summary>
	/// メディアの時間スライダー。
	/// </summary>
	[RequireComponent(typeof(Slider))]
	public class MediaTimeSlider : MonoBehaviour, IEventSystemHandler, IDragHandler, IPointerDownHandler, IPointerUpHandler
	{
		/// <summary>
		/// プレーヤー。
		/// </summary>
		public UniversalMediaPlayer Player;

		/// <summary>
		/// 開閉パネル。
		/// </summary>
		public RectTransform OpenablePanel;

		/// <summary>
		/// スライダー。
		/// </summary>
		private Slider slider;

		/// <summary>
		/// ポインターが掴んでいるか。
		/// </summary>
		private bool pointerCaptured;

		/// <summary>
		/// ドラッグ前の状態。
		/// </summary>
		private MediaPlayerState stateBeforeDrag;

		/// <summary>
		/// ポインターダウンしたときに発生する。
		/// </summary>
		/// <param name="eventData">ポインターイベントの情報。</param>
		public void OnPointerDown(PointerEventData eventData)
		{
			pointerCaptured = true;
			// The state is recorded before pausing, so that OnPointerUp can resume only if
			// playback was running when the drag began.
			stateBeforeDrag = Player.State;
			Player.Pause();
			// Seeking on press as well as on drag makes a simple tap on the bar jump to that
			// position.
			Player.Time = slider.value;
		}

		/// <summary>
		/// ドラッグしたときに発生する。
		/// </summary>
		/// <param name="eventData">ポインターイベントの情報。</param>
		public void OnDrag(PointerEventData eventData)
		{
			Player.Time = slider.value;
		}

		/// <summary>
		/// ポインターアップしたときに発生する。
		/// </summary>
		/// <param name="eventData">ポインターイベントの情報。</param>
		public void OnPointerUp(PointerEventData eventData)
		{
			// Only Playing resumes; a drag that began while paused or stopped leaves the player
			// paused.
			switch (stateBeforeDrag)
			{
				case MediaPlayerState.Playing:
					Player.Play();
					break;
			}
			Player.Time = slider.value;
			// The flag is cleared only after the final seek, so state changes raised during the
			// seek do not refresh the panel in the middle of the drag.
			pointerCaptured = false;
			RefreshTimeSliderPanel();
		}

		/// <summary>
		/// 開始したときに発生する。
		/// </summary>
		private void Start()
		{
			slider = GetComponent<Slider>();
			Player.StateChanged += OnStateChanged;
			RefreshTimeSliderPanel();
		}

		/// <summary>
		/// 破棄されたときに発生する。
		/// </summary>
		private void OnDestroy()
		{
			Player.StateChanged -= OnStateChanged;
		}

		/// <summary>
		/// 再生しているか。
		/// </summary>
		private bool IsPlaying
		{
			get
			{
				return Player != null && Player.State == MediaPlayerState.Playing;
			}
		}

		/// <summary>
		/// タイムスライダーパネルを更新する。
		/// </summary>
		private void RefreshTimeSliderPanel()
		{
			OpenablePanel._(i =>
				{
					i.gameObject.SetActive(IsPlaying);
				});
		}

		/// <summary>
		/// 状態が変更したときに発生する。
		/// </summary>
		private void OnStateChanged()
		{
			Player._(p =>
			{
				p.CurrentItem._(i =>
				{
					// The slider range follows the current item's duration, so slider values map
					// directly to seconds.
					slider.maxValue = i.Duration;
				});
			});

			// While the pointer holds the bar, the slider follows the pointer, and the Pause issued
			// by OnPointerDown must not hide the panel under the finger.
			if (pointerCaptured)
				return;

			ApplyPlayerTime();

			var player = Player.CurrentPlayer;
			switch (player.State)
			{
				case MediaPlayerState.Stopped:
				case MediaPlayerState.Paused:
					RefreshTimeSliderPanel();
					break;
				case MediaPlayerState.Playing:
					RefreshTimeSliderPanel();
					break;
			}
		}

		/// <summary>
		/// 更新したときに発生する。
		/// </summary>
		private void Update()
		{
			// While the pointer holds the bar, the slider follows the pointer, not the player.
			if (pointerCaptured)
				return;

			ApplyPlayerTime();
		}

		/// <summary>
		/// プレーヤーの時間を適用する。
		/// </summary>
		private void ApplyPlayerTime()
		{
			Player._(i =>
				{
					i.CurrentPlayer._(player =>
						{
							slider._(s => s.value = player.Time);
						});
				});
		}

	}
}
