/*
 * Copies an audio clip into a new clip over several frames, one bufferSize chunk of sample frames
 * per frame, and hands the finished copy to the callback.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Cyvanix.Dornetro
{
	public class AudioClipDuplicator : MonoBehaviour
	{
		public Coroutine StartDuplicate( AudioClip source, string name, int bufferSize, Action<AudioClip> result )
		{
			return StartCoroutine( CoroutineDuplicate( source, name, bufferSize, result ));
		}

		public static IEnumerator CoroutineDuplicate( AudioClip source, string name, int bufferSize, Action<AudioClip> result )
		{
			var clip = AudioClip.Create( name, source.samples, source.channels, source.frequency, false );
			// The buffer holds interleaved samples, so its size is frames times channels.
			var samples = new float[ bufferSize * source.channels ];

			for( int i = 0; i < source.samples; i += Mathf.Max( 1, bufferSize ) ) {
				
				// This shrinks the buffer for the last partial chunk; with 2 channels and 100
				// frames left it is resized to 200 floats.
				var length = Mathf.Min( samples.Length, (source.samples - i) * source.channels );
				Array.Resize( ref samples, length );
				source.GetData( samples, i );
				clip.SetData( samples, i );

				yield return null;
			}

			result( clip );
		}
	}
}
