/*
 * Once started, if the avatar has no aspect or an aspect with no models, gives it an empty aspect
 * of the avatar's gender and applies the first registrar item that Searcher matches against the
 * include and exclude keyword lists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cyvanix.Dornetro
{
	public class AspectChangeIfEmptyOnStart : MonoBehaviour
	{
		public DornetroAvatarAspect AvatarAspect;
		public string[] IncludingKeywords = new string[]{ "default" };
		public string[] ExcludingKeywords = new string[]{ "obsolete" };

		void Start()
		{
			AvatarAspect._( a => {
				if( a.Aspect == null || a.Aspect.Models.Count == 0 ) {
					// The new aspect keeps the avatar's gender so the search below has a gender to
					// filter by.
					a.Aspect ??= new AvatarAspect{ Gender = a.Gender, Models = new List<DocumentLink>() };
					var candidates = Searcher.Matches( a.Registrar.Get().Items, a.Aspect.Gender, IncludingKeywords, ExcludingKeywords, true );
					if( candidates.Any() ) {
						a.Apply( candidates.FirstOrDefault() );
					}
				}
			});
		}
	}
}
