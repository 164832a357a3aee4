using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Writes a Document as XML, the form DocumentReader reads. Every public read-write property and
    /// field not marked [XmlIgnore] is a member (Unity structs: their fields); a scalar (number, enum,
    /// string, Guid, Version, DateTime, TimeSpan) is an attribute, an object or list is a child element
    /// named after the member, a list item is an element named after its type ("Null" for null), and
    /// a null member is left out. With the binary buffer, a list of plain values (numbers and records
    /// of numbers: indices, vertices, pixels) goes to the returned stream and its element keeps only
    /// Offset and Count (and, with the layouts collection, the Layouts of one item).
    /// </summary>
    public class DocumentWriter : IDisposable
    {
        public bool UseBinaryBuffer { get; set; }
        public bool UseXmlDeclaration { get; set; }
        public bool UseLayoutsCollection { get; set; }

        BinaryWriter binary;
        readonly HashSet<object> path = new HashSet<object>(ReferenceEqualityComparer.Instance);

        /// <summary>
        /// Returns the binary buffer, or null without one. The xml stream is left open.
        /// </summary>
        public MemoryStream Write(Stream xml, Document document)
        {
            var output = UseBinaryBuffer ? new MemoryStream() : null;
            binary = output == null ? null : new BinaryWriter(output);
            var xmlDocument = new XmlDocument();
            WriteObject(xmlDocument.AppendChild("Document"), document);
            using (var writer = XmlWriter.Create(xml, new XmlWriterSettings { Encoding = new UTF8Encoding(false), OmitXmlDeclaration = !UseXmlDeclaration, Indent = true }))
            {
                xmlDocument.Save(writer);
            }
            binary = null;
            return output;
        }

        public static void Write(XmlElement parent, FolderQuery folder)
        {
            new DocumentWriter().WriteObject(parent.AppendChild("Folder"), folder);
        }

        public void Dispose()
        {
            // Nothing is held between writes: the buffer returned by Write belongs to the caller.
        }

        void WriteObject(XmlElement element, object value)
        {
            // An object met again on its own path (a back reference) is written empty.
            if (!path.Add(value)) return;
            foreach (var member in Members(value.GetType()))
            {
                var item = GetValue(member, value);
                if (item == null) continue;
                if (IsScalar(TypeOf(member)))
                    element.SetAttribute(member.Name, ToText(item));
                else
                    WriteValue(element.AppendChild(member.Name), item, TypeOf(member));
            }
            path.Remove(value);
        }

        void WriteValue(XmlElement element, object value, Type type)
        {
            var itemType = ItemType(type);
            if (itemType == null)
            {
                WriteObject(element, value);
                return;
            }
            var list = (IList)value;
            if (binary != null && IsPlain(itemType))
            {
                element.SetAttribute("Offset", ToText(binary.BaseStream.Position));
                element.SetAttribute("Count", ToText(list.Count));
                foreach (var i in list) WriteBinary(i, itemType);
                if (UseLayoutsCollection) WriteLayouts(element, itemType);
                return;
            }
            foreach (var i in list)
            {
                if (i == null)
                {
                    element.AppendChild("Null");
                    continue;
                }
                var child = element.AppendChild(NameOf(i.GetType()));
                if (IsScalar(i.GetType())) child.InnerText = ToText(i);
                else WriteValue(child, i, i.GetType());
            }
        }

        /// <summary>
        /// Numbers as their bytes; a record member by member, a class record after a byte telling
        /// whether it is there (a null one is written as zeros, so every item has the same size).
        /// </summary>
        void WriteBinary(object value, Type type)
        {
            if (type.IsPrimitive || type.IsEnum)
            {
                var array = Array.CreateInstance(Primitive(type), 1);
                array.SetValue(Convert.ChangeType(value, Primitive(type)), 0);
                var bytes = new byte[Buffer.ByteLength(array)];
                Buffer.BlockCopy(array, 0, bytes, 0, bytes.Length);
                binary.Write(bytes);
                return;
            }
            if (!type.IsValueType) binary.Write(value != null);
            value = value ?? Create(type);
            foreach (var member in Members(type)) WriteBinary(GetValue(member, value), TypeOf(member));
        }

        /// <summary>
        /// One Layout per member of an item (one for a number): its byte offset, the item's stride, the
        /// member name as semantic and the format its type names (Rgba32, the first, for others: bytes).
        /// </summary>
        void WriteLayouts(XmlElement element, Type itemType)
        {
            var layouts = new List<Layout>();
            var stride = itemType.IsValueType ? 0 : 1;
            foreach (var member in itemType.IsPrimitive || itemType.IsEnum ? new MemberInfo[] { null } : Members(itemType))
            {
                var type = member == null ? itemType : TypeOf(member);
                Format format;
                // A wrapper (RefVector3) has the format of what it wraps.
                for (var named = type; !Enum.TryParse(named.Name, out format) && !named.IsPrimitive && Members(named).Length == 1;) named = TypeOf(Members(named)[0]);
                layouts.Add(new Layout { Offset = stride, Format = format, Semantic = member == null ? string.Empty : member.Name });
                stride += SizeOf(type);
            }
            layouts.ForEach(i => i.Stride = stride);
            var saved = binary;
            binary = null;
            WriteValue(element.AppendChild("Layouts"), layouts, typeof(List<Layout>));
            binary = saved;
        }

        static int SizeOf(Type type)
        {
            if (type.IsPrimitive || type.IsEnum) return Buffer.ByteLength(Array.CreateInstance(Primitive(type), 1));
            return (type.IsValueType ? 0 : 1) + Members(type).Sum(i => SizeOf(TypeOf(i)));
        }

        // The form shared with DocumentReader.

        static readonly Dictionary<Type, MemberInfo[]> members = new Dictionary<Type, MemberInfo[]>();
        static readonly Dictionary<Type, bool> plain = new Dictionary<Type, bool>();

        internal static MemberInfo[] Members(Type type)
        {
            lock (members)
            {
                MemberInfo[] result;
                if (!members.TryGetValue(type, out result))
                {
                    var properties = type.Namespace == "UnityEngine" ? new PropertyInfo[0] : type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                        .Where(i => i.CanRead && i.GetSetMethod() != null && i.GetIndexParameters().Length == 0).ToArray();
                    var fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance).Where(i => !i.IsInitOnly);
                    members[type] = result = properties.Concat<MemberInfo>(fields)
                        .Where(i => !i.IsDefined(typeof(XmlIgnoreAttribute), true) && IsSupported(TypeOf(i))).ToArray();
                }
                return result;
            }
        }

        static bool IsSupported(Type type)
        {
            // Interfaces, dictionaries, delegates and engine objects (textures, components) are not data.
            return !type.IsInterface && !type.IsAbstract && !type.IsPointer && type != typeof(object) && type != typeof(IntPtr) &&
                !typeof(IDictionary).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type) &&
                !(type.IsClass && type.Namespace != null && type.Namespace.StartsWith("UnityEngine"));
        }

        internal static Type TypeOf(MemberInfo member)
        {
            var type = member is PropertyInfo ? ((PropertyInfo)member).PropertyType : ((FieldInfo)member).FieldType;
            return Nullable.GetUnderlyingType(type) ?? type;
        }

        internal static object GetValue(MemberInfo member, object target)
        {
            return member is PropertyInfo ? ((PropertyInfo)member).GetValue(target) : ((FieldInfo)member).GetValue(target);
        }

        internal static void SetValue(MemberInfo member, object target, object value)
        {
            if (member is PropertyInfo) ((PropertyInfo)member).SetValue(target, value);
            else ((FieldInfo)member).SetValue(target, value);
        }

        internal static bool IsScalar(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(Guid) ||
                type == typeof(Version) || type == typeof(DateTime) || type == typeof(TimeSpan);
        }

        /// <summary>
        /// The item type of an array or list, or null for anything else.
        /// </summary>
        internal static Type ItemType(Type type)
        {
            if (type.IsArray) return type.GetElementType();
            if (!typeof(IList).IsAssignableFrom(type)) return null;
            var list = type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>));
            return list == null ? null : list.GetGenericArguments()[0];
        }

        /// <summary>
        /// True for numbers and for records made only of numbers, which the binary buffer holds.
        /// </summary>
        internal static bool IsPlain(Type type)
        {
            if (type.IsPrimitive || type.IsEnum) return true;
            if (IsScalar(type) || ItemType(type) != null) return false;
            lock (plain)
            {
                bool result;
                if (plain.TryGetValue(type, out result)) return result;
                // A record holding itself is not plain.
                plain[type] = false;
                result = Members(type).Length > 0 && Members(type).All(i => IsPlain(TypeOf(i)));
                plain[type] = result;
                return result;
            }
        }

        internal static Type Primitive(Type type)
        {
            return type.IsEnum ? Enum.GetUnderlyingType(type) : type;
        }

        internal static object Create(Type type)
        {
            return type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        }

        internal static string NameOf(Type type)
        {
            var name = type.Name;
            return XmlConvert.EncodeLocalName(type.IsGenericType ? name.Substring(0, name.IndexOf('`')) : name);
        }

        internal static string ToText(object value)
        {
            if (value is DateTime) return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
            var formattable = value as IFormattable;
            return formattable == null ? value.ToString() : formattable.ToString(value is float || value is double ? "R" : null, CultureInfo.InvariantCulture);
        }

        internal static object Parse(string text, Type type)
        {
            if (type.IsEnum) return Enum.Parse(type, text);
            if (type == typeof(Guid)) return Guid.Parse(text);
            if (type == typeof(Version)) return Version.Parse(text);
            if (type == typeof(TimeSpan)) return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(DateTime)) return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
