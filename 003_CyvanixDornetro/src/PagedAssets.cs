/*
 * Converts zipped .fren documents into per-item directories of fixed-size slice files, and reads
 * registries and thumbnails back. CreateAsset clears the output directory, copies the registry,
 * and loads each registry item from <root>/<id>.fren through DocumentZip. It then rewrites the
 * item as <output>/<id>.fren/ holding thumbnail.bin plus index.xml and index.bin split into
 * numbered slices. The first slice of each stream starts with that stream's total length.
 * GetRegistry and SetRegistry wrap registry load and save, turning failures into an empty registry
 * or false.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace Cyvanix.Dornetro
{
    public static class PagedAssets
    {
        /// <summary>
        /// Everything under the output registry's directory is deleted first, so it must not
        /// contain the input registry or any item files it reads. A missing directory is made.
        /// </summary>
        public static void CreateAsset(StringBuilder log, string inputRegistryFileName, string outputRegistryFileName)
        {
            // output directory
            var outputRoot = Path.GetDirectoryName(outputRegistryFileName);

            // clear output directory: remove all files and directories
            var outputRootDir = new DirectoryInfo(outputRoot);
            // Create comes first, so the clearing loops also work when the directory does not
            // exist yet.
            outputRootDir.Create();
            foreach (var file in outputRootDir.GetFiles()) file.Delete();
            foreach (var directory in outputRootDir.GetDirectories()) directory.Delete(true);

            // copy registry file
            File.Copy(inputRegistryFileName, outputRegistryFileName, true);

            // read registry
            string inputRoot = Path.GetDirectoryName(inputRegistryFileName);
            using (var inputStream = File.OpenRead(inputRegistryFileName))
            {
                var registry = DocumentRegistryReader.Read(inputStream);
                foreach (var i in registry.Items)
                {
                    // Each item is loaded from the input registry's directory by its Id. An Id
                    // with no matching file throws and stops the whole conversion.
                    CreateItem(log, i.Id, inputRoot, outputRoot);
                }
                // Reached only when every item has converted; the count logged is the number of
                // registry items.
                log.AppendFormat("{0} items are converted.\n", registry.Items.Count);
            }
        }

        /// <summary>
        /// Removes one item's output directory. The catch covers the directory vanishing between
        /// the Exists check and the Delete.
        /// </summary>
        public static void DeleteItem(StringBuilder log, Guid id, string outputPath)
        {
            var itemOutputPath = string.Format("{0}/{1}.fren", outputPath, id.ToString());
            try
            {
                if (Directory.Exists(itemOutputPath)) Directory.Delete(itemOutputPath, true);
            }
            catch (DirectoryNotFoundException)
            {
            }
        }

        /// <summary>
        /// A document whose stored Id differs from the registry Id is logged but still converted,
        /// and the output is named by the document's Id. Example: registry Id A pointing at a file
        /// that holds B writes &lt;output&gt;/B.fren.
        /// </summary>
        public static void CreateItem(StringBuilder log, Guid id, string rootPath, string outputPath, string innerExtension = "")
        {
            var path = string.Format("{0}/{1}.fren", rootPath, id.ToString());
            var document = DocumentZip.Load(path, rootPath);
            if (document.Id != id)
            {
                log.AppendFormat("Mismatched Id {0}: on registry vs on document.\n", id);
            }
            CreateItem(log, document, outputPath, innerExtension);
        }

        public static void CreateItem(StringBuilder log, Document document, string outputPath, string innerExtension = "")
        {

            // Deleting first stops slices from an earlier, longer conversion from surviving beside
            // the new ones.
            DeleteItem(log, document.Id, outputPath);
            var itemOutputPath = string.Format("{0}/{1}.fren", outputPath, document.Id.ToString());
            Directory.CreateDirectory(itemOutputPath);

            if (document.Images != null)
            {
                // A negative index means no thumbnail image was found, and then no thumbnail.bin
                // is written.
                var thumb = Helper.FindThumbnailIndex(document.Images);
                if (thumb >= 0)
                {
                    CreateThumbnail(document.Images[thumb], itemOutputPath + "/thumbnail.bin" + innerExtension);
                }
            }

            var xmlStream = new MemoryStream();
            using (var writer = new DocumentWriter
            {
                UseLayoutsCollection = true,
                UseBinaryBuffer = true,
                UseXmlDeclaration = true
            })
            {
                // Both streams are rewound before slicing because SaveAsSlicedFiles reads from the
                // current position while counting against the full Length.
                var binStream = writer.Write(xmlStream, document);
                xmlStream.Position = 0;
                binStream.Position = 0;
                SaveAsSlicedFiles(log, xmlStream, itemOutputPath + "/index.xml", extension: innerExtension);
                SaveAsSlicedFiles(log, binStream, itemOutputPath + "/index.bin", extension: innerExtension);
            }
        }

        static void CreateThumbnail(Image image, string outputPath)
        {
            // Only Rgba32 images are written; other formats leave no thumbnail file.
            if (image.Format != Format.Rgba32) return;
            using (var output = new BinaryWriter(File.Create(outputPath)))
            {
                // File layout is Int32 width, Int32 height, gamma, then the raw pixel bytes.
                // GetThumbnail reads gamma back as a Single, so the two methods must stay in step.
                output.Write(image.Width);
                output.Write(image.Height);
                output.Write(image.GammaValue);
                output.Write(image.Data);
            }
        }

        public static Image GetThumbnail(Guid id, string inputPath)
        {
            var path = Path.Combine(inputPath, id.ToString() + ".fren/thumbnail.bin");
            if (!File.Exists(path)) return null;
            // Returns null when the file is missing. The BinaryReader in the stream overload
            // disposes the opened file.
            return GetThumbnail(File.OpenRead(path));
        }

        public static Image GetThumbnail(Stream stream)
        {
            using (var reader = new BinaryReader(stream))
            {
                var width = reader.ReadInt32();
                var height = reader.ReadInt32();
                var gamma = reader.ReadSingle();
                var image = new Image(width, height);
                image.GammaValue = gamma;
                // Asks for the byte count the new Image reports in DataBytes; ReadBytes returns
                // fewer if the file ends early.
                image.Data = reader.ReadBytes(image.DataBytes);
                return image;
            }
        }

        /// <summary>
        /// Splits the stream into files named path.000ext, path.001ext and so on, each at most
        /// bytesPerSlice bytes. The first file begins with the 8-byte BitConverter form of the
        /// stream Length, which leaves bytesPerSlice-8 bytes for data. Example: 2,500,000 bytes at
        /// 1 MiB gives .000 with 8+1,048,568 bytes, .001 with 1,048,576 and .002 with 402,856. An
        /// empty stream writes no file at all.
        /// </summary>
        static void SaveAsSlicedFiles(StringBuilder log, MemoryStream inputStream, string outputItemPath, int bytesPerSlice = 1024*1024, string extension = "")
        {
            var outputBuffer = new byte[bytesPerSlice];
            var lengthBytesInArray = BitConverter.GetBytes(inputStream.Length);
            if (bytesPerSlice < lengthBytesInArray.Length) throw new ArgumentException("Too short bytesPerSlice.");

            // write stream-length on first
            Array.Copy(lengthBytesInArray, outputBuffer, lengthBytesInArray.Length);

            var count = 0;
            long index = 0;
            while (index < inputStream.Length)
            {
                int read;
                if (count == 0)
                {
                    read = inputStream.Read(outputBuffer, lengthBytesInArray.Length, outputBuffer.Length - lengthBytesInArray.Length);
                    read += lengthBytesInArray.Length;
                }
                else
                {
                    read = inputStream.Read(outputBuffer, 0, outputBuffer.Length);
                }
                // {1:000} pads the slice number to three digits; from 1000 on it grows to four.
                WriteBytesToFile(outputBuffer, 0, read, string.Format("{0}.{1:000}{2}", outputItemPath, count, extension));
                // index counts only data bytes, so the header added to the first read is
                // subtracted back out.
                index += count == 0 ? read - lengthBytesInArray.Length : read;
                count++;
            }
        }

        static void WriteBytesToFile(byte[] buffer, int offset, int count, string outputPath)
        {
            using (var file = File.Create(outputPath))
            {
                file.Write(buffer, offset, count);
            }
        }

        /// <summary>
        /// Returns the parsed registry, or a new empty one when the file is missing or reading
        /// throws for any reason.
        /// </summary>
        public static DocumentRegistry GetRegistry(string inputPath)
        {
            try
            {
                if (File.Exists(inputPath))
                {
                    using (var stream = File.OpenRead(inputPath))
                        return DocumentRegistryReader.Read(stream);
                }
            }
            catch (Exception)
            {
            }
            return new DocumentRegistry { Items = new System.Collections.Generic.List<DocumentLink>() };
        }

        /// <summary>
        /// Any failure is reported as false.
        /// </summary>
        public static bool SetRegistry(string outputPath, DocumentRegistry value)
        {
            try
            {
                value.Save(outputPath);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }
    }
}
