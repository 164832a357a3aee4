/*
 * Builds one ShaderButton per entry in Shaders, each wired to this object's mesh renderer and an
 * optional image, and shows the app and Unity versions. Start caches the renderer before
 * RefreshButtons runs, because each button copies that reference.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(MeshRenderer))]
public class ShaderTester : MonoBehaviour {
	public GameObject ShaderButtonPrefab;
	public RectTransform ListView;
	public List<Shader> Shaders = new List<Shader>();
	public Image Image;
	public Text UnityVersion;
	public Text AppVersion;
	private MeshRenderer Renderer;
	
	private readonly List<ShaderButton> Buttons = new List<ShaderButton>();

	public void RefreshButtons() {
		var childCount = ListView.childCount;
		for (var i = 0; i < childCount; i++) {
			// Destroy takes effect at the end of the frame, so the old children still exist while
			// the new buttons are added.
			Destroy(ListView.GetChild(i).gameObject);
		}

		Buttons.AddRange(Shaders.Select((i, index) => {
			var instance = Instantiate(ShaderButtonPrefab);
			instance.transform.SetParent(ListView, false);
			var result = instance.GetComponent<ShaderButton>();
			result.Shader = i;
			result.Renderer = Renderer;
			result.Image = Image;
			// Label example: a null entry at index 2 reads "2: (None)".
			result.Text.text = string.Format("{0}: {1}", index, (i == null ? "(None)" : i.name));
			return result;
		}));
	}

	private void Start() {
		if (UnityVersion != null) {
			UnityVersion.text = Application.unityVersion;
		}
		if (AppVersion != null) {
			AppVersion.text = Application.version;
		}

		Debug.LogFormat("App Version {0}, Unity Version {1}", Application.version, Application.unityVersion);
		Renderer = GetComponent<MeshRenderer>();
		RefreshButtons();
	}
}
