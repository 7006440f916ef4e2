/*
 * Abstract base for static map entries that carry a FileName attribute. Equality and hashing
 * depend on FileName alone, and that decides duplicates for ImageControlStaticMap entries in
 * PreviewStaticMaps.AddImage. ObjectStaticMap replaces both with its own comparison.
 */
using System.Xml.Serialization;

namespace LanviRa.Utils.Preview.StaticMaps
{
    public abstract class FileStaticMap
    {
        /// <summary>
        /// FileName
        /// </summary>
        [XmlAttribute()]
        public string FileName;

        public override bool Equals(object obj)
        {
            var fileStaticMap = obj as FileStaticMap;
            return fileStaticMap != null &&
                   this.FileName.Equals(fileStaticMap.FileName);
        }

        public override int GetHashCode()
        {
            return this.FileName.GetHashCode();
        }
    }
}
