/*
 * Wraps XmlSerializer to write an object to a file and to read one back from a file or from an XML
 * string. Both readers hook the serializer's unknown-attribute, unknown-element and unknown-node
 * events and send a warning through SELDAZOOutput, so unexpected content is reported instead of
 * stopping the read. File warnings name the file, while string warnings quote the whole XML text.
 * The string reader returns default for blank input.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace LanviRa.Utils
{
    public class XmlUtils
    {
        #region Save
        public static void Save<T>(T obj, string fileName)
        {
            // A new serializer is built on each call for the runtime type T.
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
            TextWriter textWriter = new StreamWriter(fileName);
            // Settings.DotNetNamespaces is passed as the namespace set written with the root
            // element.
            serializer.Serialize(textWriter, obj, Settings.DotNetNamespaces);
            textWriter.Close();
        }
        #endregion
        #region Load
        public static T Load<T>(string fileName) // Object contrustor, serialized XML file.
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            // The lambdas capture fileName so each warning names the file being read.
            serializer.UnknownAttribute += (sender, e) => Load_UnknownAttribute(e, fileName);
            serializer.UnknownElement += (sender, e) => Load_UnknownElement(e, fileName);
            serializer.UnknownNode += (sender, e) => Load_UnknownNode(e, fileName);
            using (TextReader textReader = new StreamReader(fileName))
            {
                // The reader is disposed when the return leaves the using block. Malformed XML
                // makes Deserialize throw InvalidOperationException.
                return (T)serializer.Deserialize(textReader);
            }
        }
        static void Load_UnknownElement(XmlElementEventArgs e, string name)
        {
            SELDAZOOutput.Warning("Unexpected element \"" + e.Element.Name + "\" loading \"" + name + "\"");
        }

        static void Load_UnknownAttribute(XmlAttributeEventArgs e, string name)
        {
            SELDAZOOutput.Warning("Unexpected attribute " + e.Attr.Name + "=\"" + e.Attr.Value + "\" loading \"" + name + "\"");
        }

        static void Load_UnknownNode(XmlNodeEventArgs e, string name)
        {
            SELDAZOOutput.Warning(string.Format("Unexpected node \"{0}\" type=\"{1}\" loading \"{2}\"", e.Name, e.NodeType, name));
        }
        #endregion
        #region LoadFromString
        public static T LoadFromString<T>(string xmlString)
        {
            // Null, empty or whitespace-only input returns default, which is null for reference
            // types, without running the serializer.
            if (String.IsNullOrWhiteSpace(xmlString))
            {
                return default(T);
            }
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            // Warnings embed the entire XML string, so a large fragment produces equally long
            // messages.
            serializer.UnknownAttribute += (sender, e) => LoadFromString_UnknownAttribute(e, xmlString);
            serializer.UnknownElement += (sender, e) => LoadFromString_UnknownElement(e, xmlString);
            serializer.UnknownNode += (sender, e) => LoadFromString_UnknownNode(e, xmlString);
            // The string is encoded as UTF-8 bytes and decoded back by StreamReader, whose default
            // encoding is also UTF-8.
            using (TextReader textReader = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(xmlString??""))))
            {
                return (T)serializer.Deserialize(textReader);
            }
        }
        static void LoadFromString_UnknownElement(XmlElementEventArgs e, string content)
        {
            SELDAZOOutput.Warning("Unexpected element \"" + e.Element.Name + "\" loading \"" + content + "\"");
        }

        static void LoadFromString_UnknownAttribute(XmlAttributeEventArgs e, string content)
        {
            SELDAZOOutput.Warning("Unexpected attribute " + e.Attr.Name + "=\"" + e.Attr.Value + "\" loading \"" + content + "\"");
        }

        static void LoadFromString_UnknownNode(XmlNodeEventArgs e, string content)
        {
            SELDAZOOutput.Warning(string.Format("Unexpected node \"{0}\" type=\"{1}\" loading \"{2}\"", e.Name, e.NodeType, content));
        }
        #endregion
    }
}
