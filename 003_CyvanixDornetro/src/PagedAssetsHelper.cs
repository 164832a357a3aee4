using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Reads the paged assets that PagedAssets writes. Each kind ("aspect", "animation") is a folder
    /// "&lt;Folder&gt;/&lt;kind&gt;" holding registry.xml and a folder "&lt;id&gt;.fren" per document, under
    /// the Dornetro folder of StreamingAssets, read by URL through WWW, or, for the Resources style, of
    /// Resources, read by a path with no scheme (files exported with the ".bytes" inner extension,
    /// loaded without it).
    /// </summary>
    public static class PagedAssetsHelper
    {
        public static string Folder { get { return "dornetro$assets"; } }

        /// <summary>
        /// Where the editor exports the paged assets of the Resources style, relative to the project.
        /// </summary>
        public static string ResourcesPath { get { return "Assets/Resources/Dornetro"; } }

        /// <summary>
        /// Where the editor exports the paged assets of the StreamingAssets style, relative to the project.
        /// </summary>
        public static string StreamingAssetsPath { get { return "Assets/StreamingAssets/Dornetro"; } }

        /// <summary>
        /// The document's folder, relative to DornetroDocument.DornetroPagedAssetsUri.
        /// </summary>
        public static string GetPath(string kind, Guid id)
        {
            return string.Format("{0}/{1}/{2}.fren", Folder, kind, id);
        }

        /// <summary>
        /// Reads index.xml and index.bin of the document folder root + path in a coroutine of the
        /// behaviour; the result is null when the document can't be read.
        /// </summary>
        public static void ReadPagedDocument(MonoBehaviour behaviour, string root, string path, Action<Document> result)
        {
            behaviour.StartCoroutine(ReadRoutine(root + path + "/index.xml", true, true, xml =>
                behaviour.StartCoroutine(ReadRoutine(root + path + "/index.bin", true, false, bin =>
                {
                    Document document = null;
                    if (xml != null)
                    {
                        try
                        {
                            document = new DocumentReader().Read(new MemoryStream(xml), bin, root);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogException(ex);
                        }
                    }
                    result(document);
                }))));
        }

        /// <summary>
        /// Reads a file that is not sliced (thumbnail.bin).
        /// </summary>
        public static class Unpaged
        {
            /// <summary>
            /// The result is null when the file can't be read; logError logs that.
            /// </summary>
            public static void Read(MonoBehaviour behaviour, string uri, bool logError, Action<byte[]> result)
            {
                behaviour.StartCoroutine(ReadRoutine(uri, false, logError, result));
            }
        }

        static IEnumerator ReadRoutine(string uri, bool paged, bool logError, Action<byte[]> result)
        {
            var output = new MemoryStream();
            long length = paged ? -1 : 0;
            for (var index = 0; index == 0 || output.Length < length; index++)
            {
                var name = paged ? string.Format("{0}.{1:000}", uri, index) : uri;
                byte[] bytes;
                if (!name.Contains("://"))
                {
                    var asset = Resources.Load<TextAsset>(name);
                    bytes = asset == null ? null : asset.bytes;
                }
                else
                {
                    using (var www = new WWW(name))
                    {
                        yield return www;
                        bytes = string.IsNullOrEmpty(www.error) ? www.bytes : null;
                    }
                }
                if (bytes == null)
                {
                    if (logError) Debug.LogWarning("Can't read " + name);
                    result(null);
                    yield break;
                }
                length = PagedStream.Append(output, bytes, length);
            }
            result(output.ToArray());
        }
    }
}
