using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cyvanix.Dornetro
{
	/// <summary>
	/// プレイリストの進行状態を管理します。
	/// </summary>
	public class PlaylistTracker : MonoBehaviour
	{
		/// <summary>
		/// リピートスタイル（リピートの仕方）のキー。
		/// </summary>
		public string RepeatStyleKey = "PlaylistTracker.RepeatStyle";

		/// <summary>
		/// リピートスタイル（リピートの仕方）。
		/// </summary>
		[SerializeField]
		private MediaRepeatStyle repeatStyle = MediaRepeatStyle.AllTracks;

		/// <summary>
		/// リピートスタイル（リピートの仕方）。
		/// </summary>
		public MediaRepeatStyle RepeatStyle
		{
			get { return repeatStyle; }
			set
			{
				// Every assignment, including the one made by Load, writes the value back to
				// PlayerPrefs and saves it.
				repeatStyle = value;
				Save();
			}
		}

		/// <summary>
		/// 開始したときに発生する。
		/// </summary>
		void Start ()
		{
			Load();
		}

		/// <summary>
		/// 読み込みます。
		/// </summary>
		public void Load()
		{
			// A missing key falls back to AllTracks.
			RepeatStyle = (MediaRepeatStyle)PlayerPrefs.GetInt(RepeatStyleKey, (int)MediaRepeatStyle.AllTracks);
		}

		/// <summary>
		/// 保存します。
		/// </summary>
		public void Save()
		{
			PlayerPrefs.SetInt(RepeatStyleKey, (int)RepeatStyle);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// アイテムのリスト。
		/// </summary>
		public List<IMediaItem> Items { get; set; }

		/// <summary>
		/// 移動できるか。
		/// </summary>
		public bool CanMove
		{
			get
			{
				return Items != null && Items.Count > 0;
			}
		}

		/// <summary>
		/// 現在のインデックス。
		/// </summary>
		public int CurrentIndex { get; set; }

		/// <summary>
		/// 現在のアイテム。
		/// </summary>
		public IMediaItem Current {
			get
			{
				if (!CanMove)
					return null;

				if (CurrentIndex < 0 || CurrentIndex >= Items.Count)
					return null;

				return Items[CurrentIndex];
			}
		}

		/// <summary>
		/// 移動する。
		/// </summary>
		/// <param name="step">前後に移動する量。</param>
		/// <param name="skipFolder">フォルダーをスキップするか。</param>
		public void Move(int step, bool skipFolder=true)
		{
			if (!CanMove)
				return;

			// When skipFolder is true, the move runs over the positions of the non-folder items only.
			var indices = Enumerable.Range(0, Items.Count).Where(i => !skipFolder || !Items[i].IsFolder).ToList();
			var count = indices.Count;
			if (count <= 0)
				return;

			// Reducing the step modulo count lets a single wrap correct the position. For example,
			// with count 5, position 1 and step -7, the step becomes -2, the position -1, and after
			// wrapping 4.
			step %= count;

			var index = indices.IndexOf(CurrentIndex) + (step % count);
			if (index < 0)
				index += count;
			else if (index >= count)
				index -= count;

			CurrentIndex = indices[index];
		}
	}
}
