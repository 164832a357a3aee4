using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using FRS = Cyvanix.Dornetro;

namespace Cyvanix.Dornetro
{
	/// <summary>
	/// 再生リストビューです。
	/// </summary>
	public class PlaylistView : MonoBehaviour {

		/// <summary>
		/// 再生リストに登録されているプレーヤー。
		/// </summary>
		public UniversalMediaPlayer Player;

		/// <summary>
		/// プレイリストアイテムのボタンの雛形。
		/// </summary>
		public PlaylistItemButton ItemButtonPrefab;

		/// <summary>
		/// プレイヤー切替ボタン。
		/// </summary>
		public PlaylistSwitcher PlaylistSwitcher;

		/// <summary>
		/// サムネイルを1つ取得する間隔（秒）。
		/// </summary>
		public float IntervalSecondsPerThumbnail = 0.01f;

		/// <summary>
		/// サムネイルを更新するコルーチン。
		/// </summary>
		private Coroutine refreshThumbnailsCoroutine;

		/// <summary>
		/// サムネイルを更新しています。
		/// </summary>
		private bool refreshingThumbnails;

		/// <summary>
		/// サムネイルの更新を停止します。
		/// </summary>
		public void StopRefreshThubmails()
		{
			if(refreshThumbnailsCoroutine != null)
			{
				StopCoroutine(refreshThumbnailsCoroutine);
				refreshThumbnailsCoroutine = null;
			}
		}

		/// <summary>
		/// サムネイルの更新を開始します。
		/// </summary>
		public void StartRefreshThubmails()
		{
			// The refreshingThumbnails flag makes enabling the object again keep a running pass and
			// skip a finished one; Refresh clears it, and so does OnDisable when it stops a pass.
			if (gameObject.activeInHierarchy && !refreshingThumbnails)
			{
				StopRefreshThubmails();
				refreshingThumbnails = true;
				refreshThumbnailsCoroutine = StartCoroutine(RefreshThumbnailsCoroutine());
			}
		}

		/// <summary>
		/// サムネイル更新用のコルーチン。
		/// </summary>
		private IEnumerator RefreshThumbnailsCoroutine()
		{
			var buttons = transform.GetComponentsInChildren<PlaylistItemButton>();
			for (var i = 0; i < buttons.Length; i++)
			{
				if (buttons[i] != null)
				{
					buttons[i].RefreshThubmnail();
				}
				// Pausing between buttons spreads thumbnail requests over several frames instead
				// of starting them all at once.
				yield return new WaitForSeconds(IntervalSecondsPerThumbnail);
			}
			refreshThumbnailsCoroutine = null;
		}

		/// <summary>
		/// 起こされた時に発生する。
		/// </summary>
		void Awake()
		{
			Player.PlaylistChanged += Refresh;
			Refresh();
		}

		/// <summary>
		/// 破棄された時に発生する。
		/// </summary>
		void OnDestroy()
		{
			Player.PlaylistChanged -= Refresh;
			StopRefreshThubmails();
		}

		/// <summary>
		/// 可能にされたときに発生する。
		/// </summary>
		void OnEnable()
		{
			StartRefreshThubmails();
		}

		/// <summary>
		/// 不可能にされたときに発生する。
		/// </summary>
		void OnDisable()
		{
			// Deactivating the object stops a running pass, so it runs again when enabled.
			if (refreshThumbnailsCoroutine != null)
			{
				refreshingThumbnails = false;
			}
		}

		/// <summary>
		/// アイテムが移動できるか。
		/// </summary>
		public bool ItemMovable
		{
			get
			{
				var favored = Player.Folders._(f => f.Any(i => i.PlayerName == "FavoriteMediaPlayer"), false);
				Debug.LogFormat("Playlist: Movable = {0}", favored);

				foreach (var i in Player.Folders)
				{
					Debug.LogFormat("{0} {1}", i.Title, i.PlayerName);
				}
				return favored;
			}
		}

		/// <summary>
		/// プレイリストを更新します。
		/// </summary>
		public void Refresh()
		{
			// Destroy is deferred to the end of the frame, so childCount and GetChild stay stable
			// while this loop runs.
			for (int j = 0, i = transform.childCount; j < i; j++)
			{
				Destroy(transform.GetChild(j).gameObject);
			}
			// Read once, because the getter logs every folder on each call.
			var movable = ItemMovable;
			Player.Playlist.Items._(items =>
			{
				foreach (var i in items)
				{
					CreateButton(i, movable);
				}
			});
			refreshingThumbnails = false;
			StartRefreshThubmails();
		}

		/// <summary>
		/// ボタンを作成します。
		/// </summary>
		/// <param name="item">アイテム。</param>
		/// <param name="movable">並び替えできるか。</param>
		/// <returns>ボタン。</returns>
		private PlaylistItemButton CreateButton(IMediaItem item, bool movable)
		{
			var button = Instantiate<PlaylistItemButton>(ItemButtonPrefab);
			button.PlaylistSwitcher = PlaylistSwitcher;
			button.transform.SetParent(transform);
			button.transform.localScale = Vector3.one;
			button.Player = Player;
			button.Item = item;
			button.Caption.Item = item;
			// Folders are never reorderable, even when the list is.
			button.Movable = movable && !item.IsFolder;
			button.Refresh();

			return button;
		}
	}
}
