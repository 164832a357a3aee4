/*
 * Shows a progress indicator while the sibling document is updating and hides it when the update
 * ends.
 */
using UnityEngine;

namespace Cyvanix.Dornetro{
	[RequireComponent (typeof (DornetroDocument),typeof(ProgressRequest))]
	public class DornetroDocumentProgressRequest : MonoBehaviour {
		public DornetroDocument DornetroDocument{ get; protected set; }
		public ProgressRequest ProgressRequest{ get; protected set; }

		public void Start()
		{
			this.DornetroDocument = this.GetComponent<DornetroDocument>();
			this.ProgressRequest = this.GetComponent<ProgressRequest>();

			// Subscribes in Start and unsubscribes in OnDestroy, so the handlers go away together
			// with this component.
			this.DornetroDocument._(i=>i.DocumentUpdating += DocumentUpdating);
			this.DornetroDocument._(i=>i.DocumentUpdated += DocumentUpdated);
		}
	
		void OnDestroy()
		{
			this.DornetroDocument._(i=>i.DocumentUpdating -= DocumentUpdating);
			this.DornetroDocument._(i=>i.DocumentUpdated -= DocumentUpdated);

			// Hides the indicator on teardown in case an update was still in progress.
			this.ProgressRequest._(i=>i.Show = false);
		}
	
		void DocumentUpdating()
		{
			this.ProgressRequest._(i=>i.Show = true);
		}
	
		void DocumentUpdated()
		{
			this.ProgressRequest._(i=>i.Show = false);
		}
	}
}
