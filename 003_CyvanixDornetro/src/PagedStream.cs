using System;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Reads at once the sliced files "&lt;url&gt;.000", ".001"... that PagedAssets.SaveAsSlicedFiles
    /// writes: the first slice begins with the 8-byte total length.
    /// </summary>
    public class PagedStream : MemoryStream
    {
        public PagedStream(string url)
            : base(ReadAllBytes(url), false)
        {
        }

        /// <summary>
        /// Null when the first slice is missing (an empty stream writes none); a missing later
        /// slice throws.
        /// </summary>
        public static byte[] ReadAllBytes(string url)
        {
            var output = new MemoryStream();
            long length = -1;
            for (var index = 0; length < 0 || output.Length < length; index++)
            {
                var slice = ReadFile(string.Format("{0}.{1:000}", url, index));
                if (slice == null)
                {
                    if (index == 0) return null;
                    throw new FileNotFoundException(string.Format("{0}.{1:000}", url, index));
                }
                length = Append(output, slice, length);
            }
            return output.ToArray();
        }

        /// <summary>
        /// Appends a slice's data; the first (length &lt; 0) gives the total length.
        /// </summary>
        internal static long Append(MemoryStream output, byte[] slice, long length)
        {
            var start = length < 0 ? sizeof(long) : 0;
            output.Write(slice, start, slice.Length - start);
            return length < 0 ? BitConverter.ToInt64(slice, 0) : length;
        }

        /// <summary>
        /// A file path or file:// URL is read from the file system; any other URL (Android's
        /// jar:file://) through WWW, waiting until it is done. Null when there is no such file.
        /// </summary>
        static byte[] ReadFile(string url)
        {
            if (url.StartsWith("file://")) url = url.Substring("file://".Length);
            if (!url.Contains("://")) return File.Exists(url) ? File.ReadAllBytes(url) : null;
            using (var www = new WWW(url))
            {
                while (!www.isDone)
                {
                    Thread.Sleep(1);
                }
                return string.IsNullOrEmpty(www.error) ? www.bytes : null;
            }
        }
    }
}
