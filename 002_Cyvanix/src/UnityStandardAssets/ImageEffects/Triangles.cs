/*
 * Builds and caches meshes of degenerate triangles, one per cell of a totalWidth by totalHeight
 * grid, in chunks of at most 21666 triangles (64998 vertices). GetMeshes reuses the static cache
 * while width and cell count match, otherwise destroys the old meshes through Cleanup and rebuilds
 * them with GetMesh. Each triangle puts all three vertices at its cell's point in the -1 to 1
 * range, with uv giving three distinct corners and uv2 the cell's 0 to 1 coordinate.
 */
using System;

using UnityEngine;

namespace UnityStandardAssets.ImageEffects {
	// helper that generates triangles for indexbuffer
	class Triangles {

		
		static Mesh[] meshes;
		static int currentTris;
		static int currentWidth;

		static bool HasMeshes () {
			
			if (meshes == null)
				return false;

			for (int i = 0; i < meshes.Length; ++i)
				if (null == meshes[i])
					return false;

			return true;
		}
			

		static void Cleanup () {
			if (meshes == null)
				return;
			
			for (int i = 0; i < meshes.Length; ++i) {
				if (null != meshes[i]) {
					UnityEngine.Object.DestroyImmediate (meshes[i]);
					meshes[i] = null;
				}
			}
			meshes = null;
		}
			

		static Mesh[] GetMeshes (int totalWidth, int totalHeight)  {

			// The cache is keyed on the product width*height and the width, so on both sizes.
			if (HasMeshes() && currentTris==(totalWidth*totalHeight) && currentWidth==totalWidth)
				return meshes;
				
			int maxLimit = 21666; // magic number reducing to absolutely safe 65534 / 3
			int tris = (totalWidth) * (totalHeight);
			currentTris = tris;
			currentWidth = totalWidth;

			// 1920 by 1080 gives 2073600 triangles, so 96 meshes: 95 full ones and a last one of
			// 15330.
			int iterations = Mathf.CeilToInt(1.0f*(tris)/(1.0f*(maxLimit)));
			Cleanup ();
			meshes = new Mesh[iterations];

			int i = 0;
			int index = 0;
			int size;
			for (i=0; i<tris; i+=maxLimit) {
				size = Mathf.FloorToInt(Mathf.Clamp (tris-i, 0, maxLimit));
				meshes[index] = GetMesh (size, i, totalWidth, totalHeight);  
				++index;
			}

			return meshes;
		}

		static Mesh GetMesh (int triCount, int triOffset, int totalWidth, int totalHeight) {
			
			Mesh mesh = new Mesh();
			mesh.hideFlags = HideFlags.DontSave;

			Vector3[] vertex = new Vector3[triCount*3];
			Vector2[] uvs = new Vector2[triCount * 3];
			Vector2[] uvs2 = new Vector2[triCount * 3];
			int[] triangles = new int[triCount * 3];

			for (int i = 0; i < triCount; ++i) {
				int offset = i * 3;
				int fi = triOffset + i;

				// Column from modulo, row from integer division; width 4 and index 6 give column
				// 2, row 1, so x is 0.5.
				float x = Mathf.Floor (fi % totalWidth) / totalWidth;
				float y = Mathf.Floor (fi / totalWidth) / totalHeight;

				
				Vector3 p = new Vector3(x*2.0f-1.0f, y*2.0f-1.0f, 1.0f);
				
				vertex[offset + 0] = p;
				vertex[offset + 1] = p;
				vertex[offset + 2] = p;

				uvs[offset + 0] = new Vector2(0.0f, 0.0f);
				uvs[offset + 1] = new Vector2(1.0f, 0.0f);
				uvs[offset + 2] = new Vector2(0.0f, 1.0f);
				
				uvs2[offset + 0] = new Vector2(x, y);
				uvs2[offset + 1] = new Vector2(x, y);
				uvs2[offset + 2] = new Vector2(x, y);

				triangles[offset + 0] = offset + 0;
				triangles[offset + 1] = offset + 1;
				triangles[offset + 2] = offset + 2;
			}

			mesh.vertices = vertex;
			mesh.triangles = triangles;
			mesh.uv = uvs;
			mesh.uv2 = uvs2;

			return mesh;
	   }
	   
	}


}
