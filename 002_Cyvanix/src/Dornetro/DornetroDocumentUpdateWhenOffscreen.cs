/*
 * After every document update, applies one offscreen-update setting to the skinned mesh renderers
 * of each model in the document.
 */
using UnityEngine;

namespace Cyvanix.Dornetro{
	[RequireComponent (typeof (DornetroDocument))]
	public class DornetroDocumentUpdateWhenOffscreen : MonoBehaviour {
		public DornetroDocument DornetroDocument{ get; protected set; }

		public bool UpdateWhenOffscreen = true;

		public void Start()
		{
			this.DornetroDocument = this.GetComponent<DornetroDocument>();

			this.DornetroDocument._(i=>i.DocumentUpdating += DocumentUpdating);
			this.DornetroDocument._(i=>i.DocumentUpdated += DocumentUpdated);
		}
	
		void OnDestroy()
		{
			this.DornetroDocument._(i=>i.DocumentUpdating -= DocumentUpdating);
			this.DornetroDocument._(i=>i.DocumentUpdated -= DocumentUpdated);

		}
	
		void DocumentUpdating()
		{
		}
	
		void DocumentUpdated()
		{
			// This runs on each update because the set of models can change with the document;
			// renderers that are missing are skipped.
			foreach(var value in this.DornetroDocument.DornetroModels){
				value.SkinnedMeshRenderer._(i=>i.updateWhenOffscreen = UpdateWhenOffscreen);
			}
		}
	}
}
