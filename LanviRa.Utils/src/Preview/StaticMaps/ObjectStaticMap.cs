/*
 * Static map entry for a named object of some ObjectType. XmlInclude lets a list of this type
 * serialize and read back ThemeStaticMap and ImageStaticMap entries together with their extra
 * attributes.
 */
using System;
using System.Xml.Serialization;

namespace LanviRa.Utils.Preview.StaticMaps
{
    [XmlInclude(typeof(ThemeStaticMap))]
    [XmlInclude(typeof(ImageStaticMap))]
    public class ObjectStaticMap:FileStaticMap
    {
        /// <summary>
        /// QualifiedName
        /// </summary>
        [XmlAttribute()]
        public string QualifiedName;

        /// <summary>
        /// Type
        /// </summary>
        [XmlAttribute()]
        public virtual PreviewStaticMaps.ObjectType Type { get; set; }


        /// <summary>
        /// Entries match on Type and QualifiedName, replacing the FileName equality of the base.
        /// PreviewStaticMaps.AddObject therefore refuses a second file for the same object.
        /// </summary>
        public override bool Equals(object obj)
        {
            ObjectStaticMap objectStaticMap = obj as ObjectStaticMap;
            if (objectStaticMap != null)
            {
                return this.Type.Equals(objectStaticMap.Type) &&
                       this.QualifiedName.Equals(objectStaticMap.QualifiedName);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return this.Type.GetHashCode() + this.QualifiedName.GetHashCode();
        }
    }
}
