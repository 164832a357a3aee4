/*
 * Maps document registries to and from XML. The reader takes a file, a stream or a string, parses
 * it into an XmlDocument, and fills a DocumentRegistry from a CobittoRegistry root: a Result,
 * optional Error entries and one DocumentLink per Item element. The writer emits the same root
 * with one attribute-bearing element per link, but only the items; Result and Errors are not
 * written. DocumentLink is a flat copy of a document's name, tag fields, id, version and dates,
 * and it sorts by Order, then Name, then Id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// One entry from an Error element of a registry; Id, Message and File are read by Helper from
    /// that element under those names.
    /// </summary>
    public class DocumentError
    {
        public Guid Id { get; set; }
        public string File { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// Registry entry that summarizes a Document; CompareTo gives the order Searcher uses when it
    /// sorts.
    /// </summary>
    [Serializable]
    public class DocumentLink : IComparable<DocumentLink>
    {
        public string Name { get; set; }
        public string Semantics { get; set; }
        public string Keywords { get; set; }
        public string SearchKeywords { get; set; }
        public Gender Gender { get; set; }
        public Guid Id { get; set; }
        public bool NameVisible { get; set; }
        public int Order { get; set; }
        public Version Version { get; set; }
        public DateTime LastUpdated { get; set; }
        public int Amount { get; set; }
        public FolderQuery Folder { get; set; }
        public string FileName { get; set; }

        public DocumentLink() { }

        /// <summary>
        /// Copies the Document's summary fields, taking Semantics, Keywords, SearchKeywords and
        /// Gender from document.Tag. Amount defaults to 0 and FileName to null, which are the
        /// values the writer leaves out of the XML.
        /// </summary>
        public DocumentLink(Document document, int amount = 0, string fileName = null)
        {
            Name = document.Name;
            NameVisible = document.NameVisible;
            Semantics = document.Tag.Semantics;
            Keywords = document.Tag.Keywords;
            SearchKeywords = document.Tag.SearchKeywords;
            Gender = document.Tag.Gender;
            Id = document.Id;
            Version = document.Version;
            LastUpdated = document.LastUpdated;
            Order = document.Order;
            Amount = amount;
            FileName = fileName;
            Folder = document.Folder;
        }

        /// <summary>
        /// Orders first by Order ascending, then by Name with String.Compare (culture-sensitive,
        /// null before any string), then by Id, so two links tie only when all three match.
        /// Example: Order 2 against Order 5 gives -3, so the first link sorts earlier whatever the
        /// names are.
        /// </summary>
        public int CompareTo(DocumentLink other)
        {
            var diff = Order - other.Order;
            if (diff != 0) return diff;
            diff = String.Compare(Name, other.Name);
            if (diff != 0) return diff;
            diff = Id.CompareTo(other.Id);
            return diff;
        }
    }

    public class DocumentRegistryReader
    {
        public static DocumentRegistry Load(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                return Read(stream);
            }
        }

        public static DocumentRegistry Read(Stream stream)
        {
            var xml = new XmlDocument();
            xml.Load(stream);
            return Read(xml);
        }

        public static DocumentRegistry Read(string xmlString)
        {
            var xml = new XmlDocument();
            xml.LoadXml(xmlString);
            return Read(xml);
        }

        /// <summary>
        /// Shared Version 0.0, passed as the fallback when an Item has no Version.
        /// </summary>
        static readonly Version Zero = new Version();

        /// <summary>
        /// Returns null when element is null; otherwise it returns one link per descendant element
        /// called name. GetElementsByTagName searches the whole subtree, not only direct children,
        /// and the list is empty when nothing matches.
        /// </summary>
        public static List<DocumentLink> ReadLinks(XmlElement element, string name)
        {
            if (element == null) return null;
            var items = new List<DocumentLink>();

            foreach (XmlElement i in element.GetElementsByTagName(name))
            {
                // The third arguments act as fallbacks. Amount is read with 0, which matches the
                // writer: it writes Amount only when it is non-zero and FileName only when it is
                // non-null.
                items.Add(new DocumentLink
                    {
                        Id = Helper.ReadGuid(i, "Id", false),
                        Name = Helper.ReadString(i, "Name"),
                        NameVisible = Helper.ReadBoolean(i, "NameVisible", true),
                        Semantics = Helper.ReadString(i, "Semantics"),
                        Keywords = Helper.ReadString(i, "Keywords"),
                        SearchKeywords = Helper.ReadString(i, "SearchKeywords"),
                        Gender = Helper.Read(i, "Gender", Gender.Both),
                        LastUpdated = Helper.ReadDateTime(i, "LastUpdated"),
                        Order = Helper.ReadInt32(i, "Order", 0),
                        Version = Helper.ReadVersion(i, "Version", Zero),
                        FileName = Helper.ReadString(i, "FileName"),
                        Amount = Helper.ReadInt32(i, "Amount", 0),
                        Folder = DocumentReader.ReadFolder(i),
                    });
            }

            return items;
        }

        /// <summary>
        /// Starts from a new registry, whose constructor gives an empty Items list. If the root is
        /// not CobittoRegistry, that empty registry is returned with Result at its default and
        /// Errors null.
        /// </summary>
        public static DocumentRegistry Read(XmlDocument document)
        {
            var links = new DocumentRegistry();

            var element = document["CobittoRegistry"];
            if (element != null)
            {
                // DocumentRegistryResult.Error is passed as the third argument for a root that has
                // no Result.
                links.Result = Helper.Read(element, "Result", DocumentRegistryResult.Error);

                var elements = element.GetElementsByTagName("Error");
                // Errors stays null unless at least one Error element exists; the list is
                // pre-sized to the number of matches.
                if (elements.Count > 0)
                {
                    links.Errors = new List<DocumentError>(elements.Count);
                    foreach (XmlElement i in elements)
                    {
                        links.Errors.Add(new DocumentError
                        {
                            Id = Helper.ReadGuid(i, "Id", false),
                            Message = Helper.ReadString(i, "Message"),
                            File = Helper.ReadString(i, "File")
                        });
                    }
                }

                // Replaces the constructor's empty list. Because element is non-null here,
                // ReadLinks returns a list, possibly empty.
                links.Items = ReadLinks(element, "Item");
            }

            return links;
        }
    }

    public class DocumentRegistryWriter
    {
        /// <summary>
        /// Appends one element called name per link under root, with the fields as attributes. Id,
        /// Gender and Version are written through ToString, and LastUpdated as its integer Ticks
        /// count rather than a date string.
        /// </summary>
        public static void Write(XmlElement root, string name, List<DocumentLink> value)
        {
            foreach (var i in value)
            {
                var element = Helper.AppendChild(root, name);
                Helper.AppendAttribute(element, "Id", i.Id.ToString());
                Helper.AppendAttribute(element, "Name", i.Name);
                Helper.AppendAttribute(element, "NameVisible", i.NameVisible);
                Helper.AppendAttribute(element, "Semantics", i.Semantics);
                Helper.AppendAttribute(element, "Keywords", i.Keywords);
                Helper.AppendAttribute(element, "SearchKeywords", i.SearchKeywords);
                Helper.AppendAttribute(element, "Gender", i.Gender.ToString());
                Helper.AppendAttribute(element, "Version", i.Version.ToString());
                Helper.AppendAttribute(element, "LastUpdated", i.LastUpdated.Ticks);
                Helper.AppendAttribute(element, "Order", i.Order);
                // Amount is left out when it is 0 and FileName when it is null. Folder is written
                // only when it is present and Enabled, so the reader sees these as absent.
                if (i.Amount != 0) Helper.AppendAttribute(element, "Amount", i.Amount);
                if (i.FileName != null) Helper.AppendAttribute(element, "FileName", i.FileName);
                if (i.Folder != null && i.Folder.Enabled) DocumentWriter.Write(element, i.Folder);
            }
        }

        /// <summary>
        /// Builds a document with a UTF-8 declaration and a CobittoRegistry root that holds only
        /// Items; Result and Errors are not carried into the XML.
        /// </summary>
        public static XmlDocument Write(DocumentRegistry links)
        {
            var document = new XmlDocument();
            document.AppendChild(document.CreateXmlDeclaration("1.0", "UTF-8", null));
            var root = Helper.AppendChild(document, "CobittoRegistry");

            Write(root, "Item", links.Items);

            return document;
        }

        /// <summary>
        /// Serializes through the XmlDocument overload and saves to the caller's stream, which this
        /// method does not close.
        /// </summary>
        public static void Write(Stream stream, DocumentRegistry links)
        {
            var document = Write(links);
            document.Save(stream);
        }
    }
}
