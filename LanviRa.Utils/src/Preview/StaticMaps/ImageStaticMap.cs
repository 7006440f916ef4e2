/*
 * Static map entry for an image that records the theme it belongs to. Its Type always reads img.
 */
using Artech.Genexus.Common.Objects.Themes;
using System;
using System.Xml.Serialization;

namespace LanviRa.Utils.Preview.StaticMaps
{
    public class ImageStaticMap : ObjectStaticMap
    {
        [XmlAttribute()]
        public string ThemeName;

        public ImageStaticMap()
        {
            base.Type = PreviewStaticMaps.ObjectType.img;
        }

        /// <summary>
        /// The override is XmlIgnore'd and its setter discards values, so the img set in the
        /// constructor survives deserialization and any later assignment.
        /// </summary>
        [XmlIgnore()]
        public override PreviewStaticMaps.ObjectType Type
        {
            get { return base.Type; }
            set { }
        }

        /// <summary>
        /// Equality uses ThemeName and QualifiedName, so the same image listed under two themes
        /// counts as two entries.
        /// </summary>
        public override bool Equals(object obj)
        {
            ImageStaticMap imageStaticMap = obj as ImageStaticMap;
            if (imageStaticMap != null)
            {
                return this.ThemeName.Equals(imageStaticMap.ThemeName) &&
                       this.QualifiedName.Equals(imageStaticMap.QualifiedName);
            }
            
            return false;
        }

        public override int GetHashCode()
        {
            // Sum of both hashes, consistent with Equals comparing the same two fields.
            return this.ThemeName.GetHashCode() + this.QualifiedName.GetHashCode();
        }
    }
}
