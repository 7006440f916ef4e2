// Stand-in for the host IDE SDK: conversions between the stored bytes of a part and text or XML (UTF-8).
using System.IO;
using System.Text;
using System.Xml;

namespace Artech.Common.Helpers
{
    public static class Convert
    {
        private static readonly Encoding s_encoding = new UTF8Encoding(false);

        public static string ToString(byte[] data) => data == null ? null : s_encoding.GetString(data);

        public static byte[] ToByteArray(string text) => text == null ? null : s_encoding.GetBytes(text);

        public static byte[] ToByteArray(XmlDocument document)
        {
            if (document == null)
                return null;
            using (var stream = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = s_encoding }))
                    document.Save(writer);
                return stream.ToArray();
            }
        }

        public static XmlDocument ToXmlDocument(byte[] data)
        {
            var document = new XmlDocument();
            if (data != null && data.Length > 0)
                using (var stream = new MemoryStream(data))
                    document.Load(stream);
            return document;
        }
    }
}
