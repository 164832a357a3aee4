/*
 * Lets an implementer report the Guids of the documents it depends on.
 */
using System;
using System.Collections.Generic;

namespace Cyvanix.Dornetro
{
	public interface DornetroDocumentDependency
	{
		IEnumerable<Guid> DependedDornetroDocuments { get; }
	}
}
