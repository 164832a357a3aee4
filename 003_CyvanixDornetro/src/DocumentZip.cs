/*
 * Reads and writes a document as a zip archive that holds an XML entry and an optional binary
 * entry named index.bin. Loading copies the whole source stream into memory and opens it with
 * DotNetZip. It pulls index.bin into a byte buffer when present and hands the XML entry plus the
 * buffer to DocumentReader. Saving runs DocumentWriter into a memory stream, gets the binary
 * stream back as its result, and adds both streams to a new archive.
 */
using System;
using System.IO;
using System.Text;
using Ionic.Crc;
using Ionic.Zip;
using Ionic.Zlib;

namespace Cyvanix.Dornetro
{
    public static class DocumentZip
    {
        public static Document Load(string path, string rootPath)
        {
            using (var stream = File.OpenRead(path))
            {
                return Load(stream, rootPath);
            }
        }

        public static Document Load(Stream stream, string rootPath)
        {
            // Uses the default entry names and keeps the document's own Guid rather than creating
            // one.
            return ReadDocument(stream, "index.xml", "index.bin", rootPath, false);
        }

        public static Document ReadDocument(Stream stream, string zipCbtxmlEntryName, string zipBinaryEntryName, string rootPath, bool createNewGuidIfNotExists)
        {
            // Read the whole stream into memory so that it can be seeked.
            var size = stream.Length;
            // Relies on stream.Length, so the source stream has to report its length.
            var bytes = new byte[size];

            int offset = 0;
            while (offset < size)
            {
                var count = stream.Read(bytes, offset, (int)(size - offset));
                offset += count;
            }

            var ms = new MemoryStream(bytes);
            var zip = ZipFile.Read(ms, new ReadOptions
            {
                Encoding = Encoding.UTF8,
                ReadProgress = null,
                StatusMessageWriter = null
            });

            var zipCbtxmlEntry = zip[zipCbtxmlEntryName];
            var zipBinaryEntry = zip[zipBinaryEntryName];

            // A missing binary entry gives a null buffer. The XML entry is then read with that
            // buffer and rootPath.
            var buffer = zipBinaryEntry == null ? null : GetBytesFromBinaryStream(zipBinaryEntry.OpenReader(), zipBinaryEntry.UncompressedSize);

            var reader = new DocumentReader {CreateNewGuidIfNotExists = createNewGuidIfNotExists};
            using (var xmlStream = zipCbtxmlEntry.OpenReader())
            {
                return reader.Read(xmlStream, buffer, rootPath);
            }
        }

        private static byte[] GetBytesFromBinaryStream(Stream stream, long count)
        {

            // Reads exactly count bytes, looping because one Read may return fewer. Each chunk is
            // capped at int.MaxValue to fit the Read signature.
            var bytes = new byte[count];
            long offset = 0;
            while (offset < count)
            {
                // An entry that ends before its recorded uncompressed size fails the load.
                var read = stream.Read(bytes, (int)offset, (int)Math.Min(count - offset, int.MaxValue));
                if (read == 0) throw new EndOfStreamException();
                offset += read;
            }
            return bytes;
        }

        /// <summary>
        /// Writes compressed, with the binary buffer, XML declaration and layouts collection all
        /// turned on. LastUpdated is overwritten with UtcNow unless autoRefreshLastUpdated is
        /// false, so saving changes the document itself.
        /// </summary>
        public static void Save(this Document document, string path, bool autoRefreshLastUpdated = true)
        {
            using (var stream = File.Create(path))
            {
                WriteDocument(stream, "index.xml", document, true, true, true, false, autoRefreshLastUpdated);
            }
        }

        [Obsolete]
        public static void Save(string path, Document document)
        {
            // Same as the extension overload, with the argument order swapped.
            Save(document, path);
        }

        public static void WriteDocument(Stream stream, string zipEntryName, Document document, bool useBinaryBuffer, bool useXmlDeclaration, bool useLayoutsCollection, bool noCompress, bool autoRefreshLastUpdated = true)
        {
            var zip = new ZipFile(Encoding.UTF8);
            // noCompress switches the archive to CompressionLevel.None; otherwise DotNetZip's
            // default level applies.
            if (noCompress) zip.CompressionLevel = CompressionLevel.None;
            var xmlStream = new MemoryStream();
            using (var writer = new DocumentWriter
            {
                UseBinaryBuffer = useBinaryBuffer,
                UseXmlDeclaration = useXmlDeclaration,
                UseLayoutsCollection = useLayoutsCollection
            })
            {
                if (autoRefreshLastUpdated)
                    document.LastUpdated = DateTime.UtcNow;
                // writer.Write fills xmlStream and returns the binary stream, which may be null.
                var binStream = writer.Write(xmlStream, document);
                xmlStream.Position = 0;
                // DotNetZip reads stream entries when Save runs, so both streams are rewound
                // first, and Save happens inside the using block while the writer is still
                // undisposed. The binary entry is always named index.bin, whatever zipEntryName
                // is.
                zip.AddEntry(zipEntryName, xmlStream);
                if (binStream != null)
                {
                    binStream.Position = 0;
                    zip.AddEntry("index.bin", binStream);
                }
                zip.Save(stream);
            }
        }

        /// <summary>
        /// Writes the XML to the caller's stream and returns the binary stream without rewinding
        /// either. Unlike the archive path, this one always sets LastUpdated to UtcNow.
        /// </summary>
        public static MemoryStream WriteDocument(Stream xmlStream, Document document, bool useBinaryBuffer = true, bool useXmlDeclaration = true, bool useLayoutsCollection = true)
        {
            using (var writer = new DocumentWriter
            {
                UseBinaryBuffer = useBinaryBuffer,
                UseXmlDeclaration = useXmlDeclaration,
                UseLayoutsCollection = useLayoutsCollection
            })
            {
                document.LastUpdated = DateTime.UtcNow;
                return writer.Write(xmlStream, document);
            }
        }
    }
}
