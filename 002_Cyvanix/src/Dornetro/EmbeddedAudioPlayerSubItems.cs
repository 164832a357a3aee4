/*
 * Declares one awaitable call returning media items, taking a function that maps one item sequence
 * to another.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cyvanix.Dornetro
{
	public interface EmbeddedAudioPlayerSubItems
	{
		IMediaAwaiter<
			IEnumerable<IMediaItem>
		> GetSubItems (
			Func<
				IEnumerable<IMediaItem>,
				IEnumerable<IMediaItem>
			> postprocess
		);
	}
}
