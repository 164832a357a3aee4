/*
 * Extension methods that save a registry to a file or an XML string, decide whether a document is
 * newer than its registry entry, and insert or replace an entry by Id. The save paths go through
 * DocumentRegistryWriter; the lookups work on the registry's Items list.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;

namespace Cyvanix.Dornetro
{
    public static class DocumentRegistryHelper
    {
        public static void Save(this DocumentRegistry links, string fileName)
        {
            // File.Create overwrites any existing file at fileName.
            using (var stream = File.Create(fileName))
            {
                DocumentRegistryWriter.Write(stream, links);
            }
        }

        public static string ToXmlString(this DocumentRegistry links)
        {
            return ToXmlString(DocumentRegistryWriter.Write(links));
        }

        public static string ToXmlString(this XmlDocument document)
        {
            using (var sw = new StringWriter())
            {
                // The text is taken after Flush but before the writer is disposed, so Flush is
                // what pushes the buffered output into the StringWriter.
                using (var xw = XmlWriter.Create(sw))
                {
                    document.WriteTo(xw);
                    xw.Flush();
                    return sw.GetStringBuilder().ToString();
                }
            }
        }

        /// <summary>
        /// True when the registry has no entry with the document's Id, when the document's Version
        /// is greater, or when its LastUpdated is later. Example: an entry at 1.2 and a document at
        /// 1.3 gives true even if the document's date is older.
        /// </summary>
        public static bool SeemsNew(this DocumentRegistry registry, Document document)
        {
            var oldItem = registry.Items.FirstOrDefault(i => i.Id == document.Id);
            if (oldItem == null) return true;
            if (document.Version > oldItem.Version) return true;
            if (document.LastUpdated > oldItem.LastUpdated) return true;
            return false;
        }

        public static void MergeById(this DocumentRegistry registry, DocumentLink link)
        {
            // Replaces the first entry with the same Id in place, keeping its list position, or
            // appends when none matches; any later duplicates of that Id are left untouched.
            var index = registry.Items.FindIndex(i => i.Id == link.Id);
            if (index >= 0)
            {
                registry.Items[index] = link;
            }
            else
            {
                registry.Items.Add(link);
            }
        }
    }
}
