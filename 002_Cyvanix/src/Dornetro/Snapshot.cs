/*
 * Captures the source camera's view into a square texture, shows it on a UI image, and can share
 * it as a PNG through AndroidGallery. Capture makes a fresh texture and arms a flag. The next
 * OnPostRender consumes the flag, can point the camera at a temporary ARGB32 render texture, and
 * starts a coroutine that reads the pixels after two end-of-frame waits. Close or OnDestroy frees
 * the result.
 */
using System;
using System.Collections;
using Cyvanix.Dornetro.DanceAndMusic;
using UnityEngine;
using UnityEngine.UI;

namespace Cyvanix.Dornetro
{
	[RequireComponent (typeof (UnityEngine.Camera), typeof (AudioSource), typeof (AndroidGallery))]
	public class Snapshot : MonoBehaviour
	{
		public int SnapshotWidth = 1024;
		public int SnapshotHeight = 1024;
		public UnityEngine.UI.Image SnapshotImage;
		public Transform SnapshotPanel;
		public UnityEngine.Camera SourceCamera;
		public UnityEngine.Camera SnapshotCamera;
		public string DateTimeFormat = "yyyy-MM-dd HH.mm.ss.fff UTCzzz";
		public string FileNameFormat = "D&M{0}.png";
		public string ChooserCaption = "Share using";
		public bool Logging = true;

		AudioSource audioSource;
		AndroidGallery AndroidGallery;
		Texture2D texture;
		bool capturing;
		RenderTexture target;
		Coroutine coroutine;

		// HACK 
		// - PostRender call twice OnPostRender through Begin()-Play()-End() sequence.
		// Invokes OnPostRender twice cause bug on VideoMixer, requires AntiAliasing to be zero. 
		// - Capture background is black on Android
		// Creates temporal render texture with ARGB32 format to avoid black background. 
		public bool EnableTemporalRenderTextureMode = true;

		public void Start ()
		{
			SnapshotCamera = GetComponent<UnityEngine.Camera> ();
			audioSource = GetComponent<AudioSource> ();
			AndroidGallery = GetComponent<AndroidGallery> ();
		}

		public void OnDestroy ()
		{
			Release ();
		}

		public void Release ()
		{
			if (texture != null) {
				// The sprite over this texture goes with it.
				if (SnapshotImage != null && SnapshotImage.sprite != null && SnapshotImage.sprite.texture == texture)
					Destroy (SnapshotImage.sprite);
				Destroy (texture);
				texture = null;
			}
		}

		public void Capture ()
		{
			// Stops a capture still in progress; otherwise its coroutine would read pixels into
			// the texture created below.
			if (coroutine != null) {
				StopCoroutine (coroutine);
				coroutine = null;
			}

			DornetroHelper._ (SnapshotCamera, i => i.enabled = true);

			if (Logging)
				Debug.LogFormat ("QualitySettings.antiAliasing: {0}", QualitySettings.antiAliasing);

			QualitySettings.antiAliasing = 0;
			Release ();
			texture = new Texture2D (SnapshotWidth, SnapshotHeight, TextureFormat.ARGB32, false);
			texture.name = "snapshot";
			texture.hideFlags = HideFlags.DontSave;
			// The image shows the blank new texture at once, and ReadFromRenderTexture later swaps
			// this sprite for one over the captured pixels.
			SnapshotImage.sprite = Sprite.Create (
				texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f));
			DornetroHelper._ (SnapshotPanel, i => i.gameObject.SetActive (true));
			DornetroHelper._ (audioSource, i => i.Play ());

			CopyCamera ();
			// Arms OnPostRender, which carries out the rest of the capture on this camera's next
			// render.
			capturing = true;
		}

		IEnumerator CoroutineCapture ()
		{
			// Require render to be process.
			CopyCamera ();
			yield return new WaitForEndOfFrame ();
			CopyCamera ();
			yield return new WaitForEndOfFrame ();
			CopyCamera ();

			// ReadPixels reads from the active render target, so that target is set to the
			// camera's target texture first. With temporary mode off and no target texture, this
			// is null, and ReadPixels then reads the screen.
			DornetroHelper._ (SnapshotCamera,
				camera => RenderTexture.active = camera.targetTexture);

			ReadFromRenderTexture ();

			EndCapture ();

			// As in Close, the source camera stays enabled so the main view keeps rendering.
			if (SnapshotCamera != SourceCamera)
				DornetroHelper._ (SnapshotCamera,
					camera => camera.enabled = false);

			coroutine = null;
		}

		void ReadFromRenderTexture ()
		{
			if (Logging)
				Debug.Log ("ReadPixels...");
			// Reads the whole SnapshotWidth × SnapshotHeight area. Apply uploads those pixels
			// before a new sprite is built over them.
			texture.ReadPixels (new Rect (0, 0, texture.width, texture.height), 0, 0);
			if (Logging)
				Debug.Log ("Applying...");
			texture.Apply ();
			if (Logging)
				Debug.Log ("Applied");
			// Destroys the placeholder sprite from Capture but keeps the texture beneath it.
			Destroy (SnapshotImage.sprite);
			SnapshotImage.sprite = Sprite.Create (
				texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f));
			SnapshotImage.sprite.name = "snapshot";
			SnapshotImage.hideFlags = HideFlags.DontSave;
			if (Logging)
				Debug.Log ("Sprite updated");
		}

		public void Close ()
		{
			if (SnapshotCamera != SourceCamera)
				DornetroHelper._ (SnapshotCamera, i => i.enabled = false);
			Release ();
		}

		public void ShareAndClose ()
		{
			Share ();
			Close ();
		}

		public void Share ()
		{
			if (texture == null) {
				if (Logging)
					Debug.LogWarning ("Snapshot texture is null.");
				return;
			}
			DornetroHelper._ (AndroidGallery,
				(i) => {
					// The PNG is encoded from the current texture on every call, and its name
					// comes from FormatFileName with the local time.
					var png = texture.EncodeToPNG ();
					if (Logging)
						Debug.LogFormat ("PNG file image: {0} bytes", png.Length);
					var shared = i.SharePngViaGallery (png, FormatFileName (DateTime.Now), ChooserCaption);
					if (Logging)
						Debug.LogFormat ("Image on the Gallery: {0}", shared);
				});
		}

		void CopyCamera ()
		{
			DornetroHelper._ (SnapshotCamera, camera => {
				if (camera != SourceCamera) {
					// CopyFrom also overwrites targetTexture and cullingMask, so both are saved
					// and restored to keep this camera on its own target and layers.
					var target = camera.targetTexture;
					var mask = camera.cullingMask;
					camera.CopyFrom (SourceCamera);
					camera.targetTexture = target;
					camera.cullingMask = mask;
				}
			});
		}

		void OnPostRender ()
		{
			if (Logging)
				Debug.Log ("OnPostRender");
			if (!capturing)
				return;
			// Clearing the flag first means only one post-render after Capture starts the
			// coroutine, even if OnPostRender runs more than once.
			capturing = false;
			if (Logging)
				Debug.Log ("capture is processing OnPostRender");
			DornetroHelper._ (SnapshotCamera,
				camera => {
					EndCapture ();

					camera.aspect = 1.0f;

					if (EnableTemporalRenderTextureMode) {
						// Sized to match the output texture so ReadPixels covers it exactly, with
						// a 24-bit depth buffer and no multisampling.
						target = new RenderTexture (
							SnapshotWidth, SnapshotHeight, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB);
						target.antiAliasing = 1;
						target.enableRandomWrite = false;
						target.Create ();
						camera.targetTexture = target;
					}

					RenderTexture.active = camera.targetTexture;
					coroutine = StartCoroutine (CoroutineCapture ());
				});
		}

		void EndCapture ()
		{
			DornetroHelper._ (SnapshotCamera, camera => {
				// Unbinds the active target before the temporary texture is dropped, so it is no
				// longer active when destroyed.
				RenderTexture.active = null;
				if (EnableTemporalRenderTextureMode) {
					camera.targetTexture = null;
					if (target != null)
						Destroy (target);

					// Reset incorrect aspect.
					camera.ResetAspect ();
				}
			});
		}

		public string FormatFileName (DateTime time)
		{
			try {
				// Puts the time, formatted with DateTimeFormat, into the {0} slot of
				// FileNameFormat. A bad format string makes this return null instead of throwing.
				return string.Format (FileNameFormat, time.ToString (DateTimeFormat));
			} catch {
				return null;
			}
		}
	}
}
