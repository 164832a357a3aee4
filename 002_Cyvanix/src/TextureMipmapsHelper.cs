/*
 * Rebuilds a readable Texture2D's mip levels with an alpha-weighted box filter. It then fills
 * fully transparent texels in each level with colour from the next smaller level, so colour
 * spreads into empty areas. Results are written only with SetPixels; uploading them to the GPU is
 * left to the caller.
 */
using UnityEngine;

public static class TextureMipmapsHelper {
	public static void ReplaceMipmaps(this Texture2D texture) {
		// Example: a 256x64 texture with 9 levels gets widths 256,128,64,32,16,8,4,2,1 and heights
		// 64,32,16,8,4,2,1,1,1; halving stops at 1.
		var rw = new int[texture.mipmapCount];
		var rh = new int[texture.mipmapCount];
		rw [0] = texture.width;
		rh [0] = texture.height;

		for (var i = 1; i < texture.mipmapCount; i++) {
			rw [i] = Mathf.Max(1, rw [i - 1] >> 1);
			rh [i] = Mathf.Max(1, rh [i - 1] >> 1);
		}

		var dw = texture.width;
		var dh = texture.height;

		for (var i = 1; i < texture.mipmapCount; i++) {
			var src = texture.GetPixels(i - 1);
			var sw = Mathf.Max(1, dw >> 1);
			var sh = Mathf.Max(1, dh >> 1);
			// The scale is 2 per axis while halving, and 1 once that side is clamped at 1.
			var sx = (float)dw / sw;
			var sy = (float)dh / sh;
			var colors = new Color[sw * sh];
			var index = 0;

			for (var y = 0; y < sh; y++) {
				for (var x = 0; x < sw; x++) {
					Sample(src, dw, dh, sw, sh, sx, sy, x, y, out colors[index]);
					index++;
				}
			}

			texture.SetPixels(colors, i);

			dw = sw;
			dh = sh;
		}

		var nextColors = texture.GetPixels(texture.mipmapCount - 1);
		var lowMipMapLevel = texture.mipmapCount;
		// Walks from the smallest level up to level 0, so colour filled into one level feeds the
		// next larger one.
		while (--lowMipMapLevel >= 1) {
			var mipMapLevel = lowMipMapLevel - 1;
			dw = rw [mipMapLevel];
			dh = rh [mipMapLevel];
			var sw = rw [lowMipMapLevel];
			var sh = rh [lowMipMapLevel];
			var colors = texture.GetPixels(mipMapLevel);
			// Scales below 1, usually 0.5, make Sample read a half-texel area of the smaller
			// level.
			var sx = (float)sw / dw;
			var sy = (float)sh / dh;
			var index = 0;

			for (var y = 0; y < dh; y++) {
				for (var x = 0; x < dw; x++) {
					var dstPixel = colors [index];
					if (dstPixel.a == 0) {
						Color srcColor;
						Sample(nextColors, sw, sh, dw, dh, sx, sy, x, y, out srcColor);

						// A nonzero alpha lets these texels carry weight when Sample fills the
						// next larger level; with alpha 0 they would add no colour.
						dstPixel.a = 0.004901961f;
						dstPixel.r = srcColor.r;
						dstPixel.g = srcColor.g;
						dstPixel.b = srcColor.b;
						colors [index] = dstPixel;
					}
					index++;
				}
			}

			texture.SetPixels(colors, mipMapLevel);
			nextColors = colors;
		}
	}

	/// <summary>
	/// Averages the source area that maps to destination texel (x,y). Alpha is the area-weighted
	/// mean, and RGB is weighted by each texel's alpha, so transparent texels add no colour.
	/// Example: a 2x2 block with alphas 1,1,0,0 gives alpha 0.5 and the mean RGB of the two opaque
	/// texels.
	/// </summary>
	private static void Sample(Color[] colors, int w0, int h0, int w, int h, float sx, float sy, int x, int y, out Color result) {
		var sum = new Color(0, 0, 0, 0);
		var sumArea = 0f;

		for (var srcY = y * sy; srcY < y * sy + sy; srcY++) {
			var dy = Mathf.FloorToInt(srcY);
			// Texels past the source edge are skipped.
			if (dy >= h0) {
				continue;
			}
			var ay = (Mathf.Min(srcY + 1, y * sy + sy) - srcY);
			var yoff = dy * w0;

			for (var srcX = x * sx; srcX < x * sx + sx; srcX++) {
				var dx = Mathf.FloorToInt(srcX);
				if (dx >= w0) {
					continue;
				}
				var ax = (Mathf.Min(srcX + 1, x * sx + sx) - srcX);
				var a = ax * ay;
				var index = dx + yoff;
				sumArea += a;

				float srcA = 0f;
				try {
					// An out-of-range read is logged with all the sampling inputs and counts as
					// alpha 0.
					srcA = colors[index].a;
				}catch(System.Exception e) {
					Debug.Log(string.Format("i={0} len={1} x={2}, sx={3}, x*sx={4}, y={5}, sy={6}, y*sy={7}, y1={8}, w0={9}, h0={10}, w={11}, h={12} dx={13}, dy={14}", index, colors.Length, x, sx, x * sx, y, sy, y * sy, y * sy + sy, w0, h0, w, h, dx, dy));
					Debug.Log(e);
				}
				sum.a += srcA * a;
			}
		}

		// invA is taken before sum.a is divided by the area, so the RGB weights add up to 1; if no
		// texel has alpha, invA is 0 and RGB stays 0.
		var invA = (sum.a > 0) ? 1f / sum.a : 0f;
		sum.a /= sumArea;

		for (var srcY = y * sy; srcY < y * sy + sy; srcY++) {
			var dy = Mathf.FloorToInt(srcY);
			if (dy >= h0) {
				continue;
			}
			var ay = (Mathf.Min(srcY + 1, y * sy + sy) - srcY);
			var yoff = dy * w0;

			for (var srcX = x * sx; srcX < x * sx + sx; srcX++) {
				var dx = Mathf.FloorToInt(srcX);
				if (dx >= w0) {
					continue;
				}
				var ax = (Mathf.Min(srcX + 1, x * sx + sx) - srcX);
				var aa = ax * ay;
				var index = dx + yoff;
				var dstA = colors [index].a;
				var a = dstA * invA * aa;
				sum.r += colors[index].r * a;
				sum.g += colors[index].g * a;
				sum.b += colors[index].b * a;
			}
		}

		result = sum;
	}
}
