/*
 * Serializable reference from a theme class property to a color, ordered by its theme, class and
 * property names.
 */
using System;
using System.Xml.Serialization;

namespace LanviRa.Utils.Preview
{
    public class ReferrerClass
    {
        [XmlAttribute("themeName")]
        public string ThemeName;

        [XmlAttribute("selectorType")]
        public DesignSystemCfg.CssSelectorTypes SelectorType;

        [XmlAttribute("className")]
        public string Name;

        [XmlAttribute("propertyName")]
        public string PropertyName;

        /// <summary>
        /// XmlSerializer consults this ShouldSerialize method, so the selectorType attribute is
        /// omitted whenever SelectorType is Class.
        /// </summary>
        public bool ShouldSerializeSelectorType()
        {
            return SelectorType!=DesignSystemCfg.CssSelectorTypes.Class;
        }

        /// <summary>
        /// Compares the three fields joined with no separator, using culture-sensitive ordering. A
        /// result of 0 is what PreviewColor.AddReferrerClass treats as already present.
        /// </summary>
        public int CompareTo(ReferrerClass themeClassReference)
        {
            return (this.ThemeName + this.Name + this.PropertyName).CompareTo(themeClassReference.ThemeName + themeClassReference.Name + themeClassReference.PropertyName);
        }
    }

}
