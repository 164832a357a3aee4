/*
 * Shows one aspect entry in a list UI: the linked document's name, a thumbnail read from paged
 * assets, and the selected, locked and equipped overlays. Pointer clicks are handed to the
 * AspectListView reached through the parent transform. Refresh loads the thumbnail once Link is
 * set, and Release frees the sprite it creates before each replacement and on destroy.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Cyvanix.Dornetro
{
	public class AspectButton : MonoBehaviour,
		IPointerClickHandler,IEventSystemHandler, 
		ISelectHandler, IDeselectHandler
	{
		DocumentLink link;
		public DocumentLink Link { 
			get { return link; }
			// A null link leaves the label's old text in place. Otherwise the label shows the name
			// only when NameVisible is set, and an empty string when it is not.
			set { 
				link = value;
				if (link != null)
					DornetroHelper._ (Text, i => i.text = link.NameVisible ? link.Name : string.Empty);
			}
		}

		public AvatarAspect Aspect { get; set; }

		public bool Equipped;
		public UnityEngine.UI.Image ThumbnailImage;
		public UnityEngine.UI.Image SubImage;
		public UnityEngine.UI.Image SelectedImage;
		public UnityEngine.UI.Image EquippedImage;
		public UnityEngine.UI.Image LockedImage;
		public string Action;

		[Tooltip("If the button is set, the button interactable is handled by Locked property. Interactable is true if unlocked (not Locked).")]
		public Button LockableButton;

		public Text Text;

		Sprite ThumbnailSprite;

		/// <summary>
		/// The path is the aspect id plus /thumbnail.bin. If the read yields null data the callback
		/// never runs, so the current thumbnail stays on screen.
		/// </summary>
		void GetThumbnail (System.Guid id, System.Action<Texture2D> result)
		{
			PagedAssetsHelper.Unpaged.Read (
				this, DornetroDocument.DornetroPagedAssetsUri + PagedAssetsHelper.GetPath ("aspect", id) + "/thumbnail.bin", false,
				data => {
					if (data == null)
						return;
					using (var stream = new MemoryStream (data)) {
						var thumbnail = PagedAssets.GetThumbnail (stream);
						var texture = DornetroHelper.ToTexture2D (thumbnail, 2.2f, false);
						texture.Apply ();
						result (texture);
					}
				});
		}

		bool selected;
		public bool Selected {
			get { return selected; }
			protected set { 
				selected = value;
				DornetroHelper._ (SelectedImage, i => i.enabled = selected);
			}
		}

		bool locked;
		public bool Locked {
			get { return locked; }
			set { 
				locked = value;
				DornetroHelper._ (LockedImage,
					i => i.enabled = locked);
				DornetroHelper._ (LockableButton,
					i => i.interactable = !locked);
			}
		}

		public void Release ()
		{
			// Only a texture flagged HideAndDontSave is destroyed along with its sprite; any other
			// sprite is left alone.
			if (ThumbnailSprite != null && ThumbnailSprite.texture.hideFlags == HideFlags.HideAndDontSave) {
				Destroy (ThumbnailSprite.texture);
				Destroy (ThumbnailSprite);
				ThumbnailSprite = null;
			}
		}

		public void OnDestroy ()
		{
			Release ();
		}

		public void Refresh ()
		{
			if (ThumbnailImage == null || Link == null)
				return;
			GetThumbnail (Link.Id,
				(result) => {
					// Frees the previous thumbnail first, then builds a full-size sprite with a
					// centred 0.5,0.5 pivot over the new texture.
					Release ();
					ThumbnailSprite = Sprite.Create (
						result, new Rect (0, 0, result.width, result.height),
						new Vector2 (0.5f, 0.5f));
					DornetroHelper._ (ThumbnailImage, i => i.sprite = ThumbnailSprite);
				});
		}

		public void Click ()
		{
			DornetroHelper._ (transform.parent,
				(p) => DornetroHelper.Apply<AspectListView> (p,
					i => i.Click (this)));
		}

		void Update ()
		{
			// Equipped is a plain field, so its overlay is kept in step by polling here every
			// frame.
			DornetroHelper._ (EquippedImage,
				i => i.enabled = Equipped);
		}

		public void OnSelect (BaseEventData eventData)
		{
			Selected = true;
		}

		public void OnDeselect (BaseEventData eventData)
		{
			Selected = false;
		}

		public void OnPointerClick (PointerEventData eventData)
		{
			// A right-click selects the entry through the list view, and every other button counts
			// as a click.
			switch (eventData.button) {
			default:
				Click ();
				break;
			case PointerEventData.InputButton.Right:
				DornetroHelper._ (transform.parent,
					(p) => DornetroHelper.Apply<AspectListView> (p,
						i => i.Select (this)));
				break;
			}
		}
	}
}
