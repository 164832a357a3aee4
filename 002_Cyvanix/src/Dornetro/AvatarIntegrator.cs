/*
 * Builds a document's model from the parts that the first aspect of its first avatar refers to.
 * The loader fetches those documents asynchronously, and the callback logs duplicate ids before
 * handing the list to the document's own IntegrateModel. The caller learns of success or failure
 * only through the response delegate.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Cyvanix.Dornetro
{
	/// <summary>
	/// Avatar integrator.
	/// </summary>
	public static class AvatarIntegrator
	{
		/// <summary>
		/// Integrates the model.
		/// </summary>
		/// <returns>The model.</returns>
		/// <param name="loader">Loader.</param>
		/// <param name="document">Document.</param>
		/// <param name="log">Log.</param>
		/// <param name="response">Response.</param>
		public static void IntegrateModel(this DocumentLoader loader, Document document, StringBuilder log, Action<Exception> response)
		{
			if (document == null)
			{
				throw new NullReferenceException("document");
			}

			if (loader == null)
			{
				throw new NullReferenceException("loader");
			}

			var avatars = document.Avatars;
			if (avatars.Count <= 0)
			{
				log.AppendLine("Avatar list is empty.");
				return;
			}

			var avatar = avatars[0];
			if (avatar.Aspects.Count <= 0)
			{
				log.AppendLine("Aspect list is empty.");
				return;
			}

			var aspect = avatar.Aspects[0];
			loader.Load(aspect, documents =>
			{
				// Exceptions raised while integrating go to response instead of propagating, so
				// response(null) signals success.
				try
				{
					// Documents are grouped by Id, and a group with two or more entries means the
					// same identity was loaded more than once; this is only logged and integration
					// goes on.
					var conflictGroups = documents.GroupBy(i => i.Id).Where(g => g.HasTwoOrMore());
					foreach (var g in conflictGroups)
					{
						log?.AppendFormat("An identity {0} is conflicted.", g.Key);
					}

					document.IntegrateModel(documents);
					response(null);
				}
				catch (System.Exception e)
				{
					response(e);
				}
			});
		}
	}
}
