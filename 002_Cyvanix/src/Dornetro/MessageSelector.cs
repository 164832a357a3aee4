/*
 * Shows one randomly chosen sprite from Messages on the attached Image at Start.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Cyvanix.Dornetro
{
	[RequireComponent (typeof (UnityEngine.UI.Image))]
	public class MessageSelector : MonoBehaviour
	{
		public List<Sprite> Messages;

		public void Start ()
		{
			var image = this.GetComponent<UnityEngine.UI.Image>();

			image._(i=>{
				// The integer Range excludes its maximum, so any index can be chosen. An empty
				// list makes this index out of range.
				i.sprite = Messages[Random.Range(0, Messages.Count)];
			});
		}


	}
}
