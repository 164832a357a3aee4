/*
 * Loads the model documents that an aspect refers to and keeps a cache keyed by document id,
 * pruned to the aspect's ids on each load. Uncached ids are read through PagedAssetsHelper using
 * the held MonoBehaviour, and response runs once every requested document has arrived.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Cyvanix.Dornetro
{
	public class DocumentLoader
	{
		readonly MonoBehaviour behaviour;
		Dictionary<Guid, Document> cachedItems = new Dictionary<Guid, Document>();

		public DocumentLoader(MonoBehaviour behaviour)
		{
			this.behaviour = behaviour;
		}

		public void Clear()
		{
			cachedItems.Clear();
		}

		public void Load(string type, Guid id, Action<Document> result)
		{
			PagedAssetsHelper.ReadPagedDocument(behaviour, DornetroDocument.DornetroPagedAssetsUri, PagedAssetsHelper.GetPath(type, id), result);
		}

		void Compact(List<DocumentLink> keepModels)
		{
			// Keeps only cached documents whose ids appear in keepModels; null links and empty ids
			// are skipped, and Distinct avoids duplicate keys.
			cachedItems = keepModels.Where(i => i != null && i.Id != Guid.Empty)
				.Select(i => i.Id)
				.Distinct()
				.Where(id => cachedItems.ContainsKey(id))
				.Select(id => cachedItems[id])
				.ToDictionary(i => i.Id);
		}

		public void Load(AvatarAspect aspect, Action<List<Document>> response)
		{
			var requested = 0;
			var responded = 0;
			IEnumerable<Guid> ids;
			Document cachedDocument;

			if (aspect.Models == null)
			{
				response(null);
				return;
			}

			Compact(aspect.Models);

			ids = aspect.Models
				.Where(c => c != null && c.Id != Guid.Empty)
				.Select(c => c.Id);

			// Duplicate ids are counted too, so ids A, A, B need three arrivals before response
			// fires, whether from a cache hit or a callback.
			requested = ids.Count();
			var result = new List<Document>(requested);

			foreach (var i in ids)
			{
				if (cachedItems.TryGetValue(i, out cachedDocument))
				{
					responded++;
					result.Add(cachedDocument);
					if (requested == responded)
					{
						response(result);
					}
				}
				else
				{
					Load("aspect", i, document =>
					{
						cachedItems[document.Id] = document;
						responded++;
						result.Add(document);
						if (requested == responded)
						{
							response(result);
						}
					});
				}
			}

			if (requested == 0)
			{
				response(result);
			}
		}
	}
}
