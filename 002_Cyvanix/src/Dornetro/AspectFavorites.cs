/*
 * Keeps Capacity favorite aspect slots, which are built in Awake with names equal to their index
 * and empty model lists. Copy fills the slots in order from a source and resets the rest, so
 * Aspects must already hold Capacity entries.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cyvanix.Dornetro
{
	[RequireComponent (typeof (DornetroAvatarAspect))]
	public class AspectFavorites : MonoBehaviour
	{
		public int Capacity = 10;
		public List<AvatarAspect> Aspects { get; set; }

		void Awake ()
		{
			Reset ();
		}

		public void Copy (IEnumerable<AvatarAspect> source)
		{
			var index = 0;
			foreach (var aspect in source.Take (Capacity))
				AspectListView.Copy (Aspects [index++], aspect);
			// With 3 source aspects and Capacity 10, slots 0–2 are copied and slots 3–9 get the
			// names "3" to "9" with empty models.
			for (; index < Capacity; ++index)
				Reset (index);
		}

		public void Reset ()
		{
			Aspects = new List<AvatarAspect> (Capacity);
			for (int index = 0; index < Capacity; ++index) {
				Aspects.Add (new AvatarAspect ());
				Reset (index);
			}
		}

		void Reset (int index)
		{
			var aspect = Aspects [index];
			aspect.Name = index.ToString ();
			if (aspect.Models == null)
				aspect.Models = new List<DocumentLink> ();
			else
				aspect.Models.Clear ();
		}
	}
}
