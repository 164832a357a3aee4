using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using FRS = Cyvanix.Dornetro;

namespace Cyvanix.Dornetro
{

	/// <summary>
	/// プレイリストアイテムボタン。
	/// </summary>
	[RequireComponent(typeof(Button))]
	public class PlaylistItemButton : MonoBehaviour, IPointerClickHandler
	{

		/// <summary>
		/// プレーヤー。
		/// </summary>
		public UniversalMediaPlayer Player;

		/// <summary>
		/// アイテム。
		/// </summary>
		public IMediaItem Item;

		/// <summary>
		/// サムネイル。
		/// </summary>
		public UnityEngine.UI.Image Thumbnail;

		/// <summary>
		/// キャプションパネル。
		/// </summary>
		public CaptionPanel Caption;

		/// <summary>
		/// 追加ボタン。
		/// </summary>
		public Button AddButton;

		/// <summary>
		/// 削除ボタン。
		/// </summary>
		public Button RemoveButton;

		/// <summary>
		/// 並び替えパネル。
		/// </summary>
		public RectTransform MovePanel;

		/// <summary>
		/// プレイヤー切替ボタン。
		/// </summary>
		public PlaylistSwitcher PlaylistSwitcher;

		/// <summary>
		/// サムネイルの取得のコルーチン。
		/// </summary>
		private Coroutine getThumbnailCoroutine;

		/// <summary>
		/// サムネイルの取得を受け取るための待ち合わせ機構。
		/// </summary>
		private IMediaAwaiter<Sprite> getThumbnailAwaiter;

		/// <summary>
		/// 並び替えできるか。
		/// </summary>
		public bool Movable { get; set; }

		/// <summary>
		/// 開始したときに発生する。
		/// </summary>
		void Start()
		{
			Refresh();
		}

		/// <summary>
		/// 破棄時に発生する。
		/// </summary>
		void OnDestroy()
		{
			StopGetThumbnail();
		}

		/// <summary>
		/// サムネイルを更新する。
		/// </summary>
		public void RefreshThubmnail()
		{
			// Any earlier fetch is cancelled first, so an older thumbnail request cannot finish
			// later and overwrite a newer one.
			StopGetThumbnail();
			if (Item != null)
			{
				getThumbnailCoroutine = StartCoroutine(GetThumbnailCoroutine(Item.GetThumbnail()));
			}
		}

		/// <summary>
		/// サムネイルの取得を停止する。
		/// </summary>
		private void StopGetThumbnail()
		{
			if(getThumbnailCoroutine != null)
			{
				StopCoroutine(getThumbnailCoroutine);
				getThumbnailCoroutine = null;
			}
			if(getThumbnailAwaiter != null)
			{
				getThumbnailAwaiter.Cancel();
				getThumbnailAwaiter = null;
			}
		}

		/// <summary>
		/// コルーチン：サムネイルの取得。
		/// </summary>
		/// <param name="getThumbnailAwaiter">サムネイル取得の待ち合わせ機構。</param>
		private IEnumerator GetThumbnailCoroutine(IMediaAwaiter<Sprite> getThumbnailAwaiter)
		{
			// The awaiter is stored so that StopGetThumbnail can cancel it if the button is
			// destroyed or refreshed mid-fetch.
			this.getThumbnailAwaiter = getThumbnailAwaiter;
			while (!getThumbnailAwaiter.IsCompleted)
			{
				// Completion is polled every 0.1 s rather than every frame.
				yield return new WaitForSeconds(0.1f);
			}
			var sprite = getThumbnailAwaiter.GetResult();
			// A null result keeps whatever sprite is already shown.
			if(sprite != null)
			{
				Thumbnail._(i => i.sprite = sprite);
			}
			this.getThumbnailAwaiter = null;
		}

		/// <summary>
		/// お気に入りに追加します。
		/// </summary>
		public void AddToFavorite()
		{
			if(!Item.CanAddToFavorite)
				return;

			Player.AddToFavorite(Item);
			Refresh();
		}

		/// <summary>
		/// お気に入りから削除します。
		/// </summary>
		public void RemoveFromFavorite()
		{
			if(!Item.CanRemoveFromFavorite)
				return;

			Player.RemoveFromFavorite(Item);
			Refresh();
		}

		/// <summary>
		/// 一つ上に移動します。
		/// </summary>
		public void MoveUp()
		{
			if (Player.Move(Item, -1))
				Refresh();
		}

		/// <summary>
		/// 一つ下に移動します。
		/// </summary>
		public void MoveDown()
		{
			if (Player.Move(Item, 1))
				Refresh();
		}

		/// <summary>
		/// 表示を更新する。
		/// </summary>
		public void Refresh()
		{
			var isFavored = Player.IsFavored(Item);
			Caption._(i => i.Refresh());
			AddButton._(i => i.gameObject.SetActive(!isFavored && Item.CanAddToFavorite));
			// The remove button also appears for items that cannot be played directly, provided
			// they can be removed.
			RemoveButton._(i => i.gameObject.SetActive((isFavored || !Item.CanPlayDirect) && Item.CanRemoveFromFavorite));
			DornetroHelper.Apply<Button>(this, i => {
				// Toggling the button off and on around the change presumably forces it to redraw
				// its interactable state; the object stays active, so a thumbnail fetch goes on.
				i.enabled = false;
				i.interactable = Item.CanPlayDirect;
				i.enabled = true;
			});
			MovePanel._(i => i.gameObject.SetActive(Movable));
		}

		/// <summary>
		/// クリックする。
		/// </summary>
		void Click()
		{
			if (!Item.IsFolder && !Item.CanPlayDirect)
			{
				Debug.Log("Cannot play directly: " + Item.Title);
				return;
			}

			var index = Player.Playlist.Items.IndexOf(Item);
			// CurrentIndex is assigned even when the item is missing, giving -1, for which
			// Playlist.Current returns null.
			Player.Playlist.CurrentIndex = index;
			if(index >= 0)
			{
				Player.Open(Player.Playlist.Current);

				// Opening a folder keeps the list visible so its contents can be browsed; only a
				// playable item switches to the player view.
				if (!Item.IsFolder)
				{
					PlaylistSwitcher._(i => i.Click());
				}

			}
			else
			{
				Debug.Log("Playlist does not contain: " + Item.Title);
			}
		}

		/// <summary>
		/// ポインタークリックしたときに発生する。
		/// </summary>
		/// <param name="eventData">ポインターイベントの情報。</param>
		public void OnPointerClick(PointerEventData eventData)
		{
			Click();
		}
	}
}
