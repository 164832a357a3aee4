using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Reads the XML form that DocumentWriter writes (see there), taking binary lists from the buffer.
    /// A member missing from the XML keeps the value its constructor gives.
    /// </summary>
    public class DocumentReader
    {
        public bool CreateNewGuidIfNotExists { get; set; }

        BinaryReader binary;

        public Document Read(Stream xml)
        {
            return Read(xml, null, null);
        }

        /// <summary>
        /// Without a buffer, lists written to one are read empty. rootPath is where the document was
        /// read from; the form holds everything inside it, so nothing is read from there.
        /// </summary>
        public Document Read(Stream xml, byte[] binary, string rootPath)
        {
            var xmlDocument = new XmlDocument();
            xmlDocument.Load(xml);
            this.binary = binary == null ? null : new BinaryReader(new MemoryStream(binary));
            var document = (Document)ReadObject(xmlDocument.DocumentElement, typeof(Document));
            if (CreateNewGuidIfNotExists && document.Id == Guid.Empty)
            {
                document.Id = Guid.NewGuid();
            }
            return document;
        }

        /// <summary>
        /// The folder query of a registry item or document element, or null when it has none.
        /// </summary>
        public static FolderQuery ReadFolder(XmlElement element)
        {
            var folder = element["Folder"];
            return folder == null ? null : (FolderQuery)new DocumentReader().ReadObject(folder, typeof(FolderQuery));
        }

        object ReadObject(XmlElement element, Type type)
        {
            var value = DocumentWriter.Create(type);
            foreach (var member in DocumentWriter.Members(type))
            {
                var memberType = DocumentWriter.TypeOf(member);
                if (DocumentWriter.IsScalar(memberType))
                {
                    var attribute = element.GetAttributeNode(member.Name);
                    if (attribute != null) DocumentWriter.SetValue(member, value, DocumentWriter.Parse(attribute.Value, memberType));
                }
                else
                {
                    var child = element[member.Name];
                    if (child != null) DocumentWriter.SetValue(member, value, ReadValue(child, memberType));
                }
            }
            return value;
        }

        object ReadValue(XmlElement element, Type type)
        {
            var itemType = DocumentWriter.ItemType(type);
            if (itemType == null) return ReadObject(element, type);
            var items = new List<object>();
            if (element.HasAttribute("Offset") && DocumentWriter.IsPlain(itemType))
            {
                if (binary != null)
                {
                    binary.BaseStream.Position = long.Parse(element.GetAttribute("Offset"));
                    for (var count = int.Parse(element.GetAttribute("Count")); count > 0; count--) items.Add(ReadBinary(itemType));
                }
            }
            else
            {
                foreach (var child in element.ChildNodes.OfType<XmlElement>())
                {
                    var childType = child.Name == "Null" ? null : TypeNamed(child.Name, itemType);
                    items.Add(childType == null ? null : DocumentWriter.IsScalar(childType) ? DocumentWriter.Parse(child.InnerText, childType) : ReadValue(child, childType));
                }
            }
            if (type.IsArray)
            {
                var array = Array.CreateInstance(itemType, items.Count);
                for (var i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                return array;
            }
            var list = (IList)DocumentWriter.Create(type);
            items.ForEach(i => list.Add(i));
            return list;
        }

        object ReadBinary(Type type)
        {
            if (type.IsPrimitive || type.IsEnum)
            {
                var array = Array.CreateInstance(DocumentWriter.Primitive(type), 1);
                var bytes = binary.ReadBytes(Buffer.ByteLength(array));
                Buffer.BlockCopy(bytes, 0, array, 0, bytes.Length);
                return type.IsEnum ? Enum.ToObject(type, array.GetValue(0)) : array.GetValue(0);
            }
            var present = type.IsValueType || binary.ReadBoolean();
            var value = DocumentWriter.Create(type);
            foreach (var member in DocumentWriter.Members(type)) DocumentWriter.SetValue(member, value, ReadBinary(DocumentWriter.TypeOf(member)));
            return present ? value : null;
        }

        /// <summary>
        /// The declared item type, or the type of that name derived from it (a Model in a list of
        /// scene elements).
        /// </summary>
        static Type TypeNamed(string name, Type declared)
        {
            if (DocumentWriter.NameOf(declared) == name) return declared;
            return declared.Assembly.GetTypes().FirstOrDefault(i => DocumentWriter.NameOf(i) == name && declared.IsAssignableFrom(i)) ?? declared;
        }
    }
}
