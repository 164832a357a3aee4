/*
 * Image effect that, on each camera render and in edit mode, passes its material, angle, center
 * and radius to ImageEffects.RenderDistortion; default radius 0.3.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	[ExecuteInEditMode]
	[AddComponentMenu("Image Effects/Displacement/Twirl")]
	public class Twirl : ImageEffectBase {
		public Vector2 radius = new Vector2(0.3f, 0.3f);
		public float angle = 50;
		public Vector2 center = new Vector2(0.5f,0.5f);
		
	    // Called by the camera to apply the image effect
	    void OnRenderImage (RenderTexture source, RenderTexture destination) {
			ImageEffects.RenderDistortion (material, source, destination, angle, center, radius);
	    }
	}
}
