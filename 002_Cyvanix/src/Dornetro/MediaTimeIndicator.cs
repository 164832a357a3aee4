using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;


using FRS = Cyvanix.Dornetro;

namespace Cyvanix.Dornetro
{
	/// <summary>
	/// メディアの時間情報。
	/// </summary>
	[RequireComponent(typeof(Text))]
	public class MediaTimeIndicator : MonoBehaviour
	{

		/// <summary>
		/// プレーヤー。
		/// </summary>
		public UniversalMediaPlayer Player;

		/// <summary>
		/// 分のプレフィックス。
		/// </summary>
		public string MinutesPrefix = string.Empty;

		/// <summary>
		/// 秒のプレフィックス。
		/// </summary>
		public string SecondsPrefix = ":";

		/// <summary>
		/// 区切り子。
		/// </summary>
		public string Separator = "/";

		/// <summary>
		/// 現在の秒数を表示するか。
		/// </summary>
		public bool ShowCurrentTime = true;

		/// <summary>
		/// 長さを表示するか。
		/// </summary>
		public bool ShowDuration = true;

		/// <summary>
		/// テキスト。
		/// </summary>
		private Text text;

		/// <summary>
		/// 開始したときに発生する。
		/// </summary>
		private void Start()
		{
			text = GetComponent<Text>();
			// Refresh also runs on every Update; the caption event only adds an extra refresh when
			// the caption changes.
			Player._ (i => {
				i.CaptionChanged += Refresh;
			});
		}

		/// <summary>
		/// 破棄時。
		/// </summary>
		private void OnDestroy()
		{
			Player._ (i => {
				i.CaptionChanged -= Refresh;
			});
		}

		/// <summary>
		/// 更新する。
		/// </summary>
		private void Update()
		{
			Refresh();
		}

		/// <summary>
		/// 連結する文字列。
		/// </summary>
		private readonly StringBuilder source = new StringBuilder();

		/// <summary>
		/// 秒数を追加する。
		/// </summary>
		/// <param name="time">秒数。</param>
		private void AppendTime(float time)
		{
			// Clamping to 5999 seconds keeps minutes at 99 or less, so each field always fits two
			// digits; 5999 shows as 99:59, and negative times show as 00:00.
			var seconds = Mathf.FloorToInt(Mathf.Clamp(time, 0, 5999));
			var sec = seconds % 60;
			var min = seconds / 60;

			source.Append(MinutesPrefix);
			// Digits are appended as chars rather than formatted strings, so Refresh, which runs
			// every frame, builds no temporary strings for them.
			source.Append((char)('0' + (min / 10)));
			source.Append((char)('0' + (min % 10)));
			source.Append(SecondsPrefix);
			source.Append((char)('0' + (sec / 10)));
			source.Append((char)('0' + (sec % 10)));
		}

		/// <summary>
		/// 更新する。
		/// </summary>
		private void Refresh()
		{
			// The shared builder is cleared first; without this, each frame would append to the
			// previous text.
			source.Remove(0, source.Length);

			if (ShowCurrentTime)
			{
				// When there is no player, zero is shown.
				AppendTime(Player._(i => i.Time, 0));
			}

			if (ShowCurrentTime && ShowDuration)
			{
				source.Append(Separator);
			}

			if (ShowDuration)
				AppendTime(Player._(i => i.CurrentItem._(j => j.Duration, 0), 0));

			text.text = source.ToString();
		}
	}
}
