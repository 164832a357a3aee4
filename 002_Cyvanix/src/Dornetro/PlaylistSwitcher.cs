using UnityEngine;

namespace Cyvanix.Dornetro
{
	/// <summary>
	/// プレイリストを切り替えます。
	/// </summary>
	public class PlaylistSwitcher : MonoBehaviour
	{
		/// <summary>
		/// プレーヤー。
		/// </summary>
		public UniversalMediaPlayer Player;

		/// <summary>
		/// プレイリスト。
		/// </summary>
		public RectTransform PlaylistTransform;

		/// <summary>
		/// プレーヤー。
		/// </summary>
		public RectTransform PlayerTransform;

		/// <summary>
		/// オプションのプレーヤー。
		/// </summary>
		public RectTransform OptionalPlayerTransform;

		/// <summary>
		/// プレイリストを表示しているか。
		/// </summary>
		public bool ShowPlaylist;

		/// <summary>
		/// 開始時に更新するか。
		/// </summary>
		public bool RefreshOnStart;

		/// <summary>
		/// 開始したときに発生する。
		/// </summary>
		void Start()
		{
			if(RefreshOnStart)
			{
				Refresh();
			}
		}

		/// <summary>
		/// 切り替える。
		/// </summary>
		public void Refresh()
		{
			// Exactly one of the playlist and the player panels is active; the optional player
			// follows the player panel.
			PlaylistTransform._(i => i.gameObject.SetActive(ShowPlaylist));
			PlayerTransform._(i => i.gameObject.SetActive(!ShowPlaylist));
			OptionalPlayerTransform._(i => i.gameObject.SetActive(!ShowPlaylist));
		}

		/// <summary>
		/// クリックする。
		/// </summary>
		public void Click()
		{
			ShowPlaylist = !ShowPlaylist;
			Refresh();
		}
	}
}
