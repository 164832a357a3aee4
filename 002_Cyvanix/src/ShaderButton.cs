/*
 * On pointer click, sets the assigned shader on the first material of a mesh renderer and on a UI
 * image's material, skipping any target that is unassigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShaderButton : MonoBehaviour, IPointerClickHandler {
	public Shader Shader;
	public MeshRenderer Renderer;
	public Image Image;
	public Text Text;

	public void ApplyShader(Shader shader) {
		if (Renderer != null) {
			Renderer.materials[0].shader = shader;
		}

		if (Image != null) {
			Image.material.shader = shader;
		}
	}

	public void Apply() {
		UnityEngine.Debug.Log("Apply Shader: " + (Shader == null ? "(None)" : Shader.name));
		ApplyShader(Shader);
	}

	public void OnPointerClick(PointerEventData eventData) {
		Apply();
	}
}
