/*
 * Two small XML-mapped name/description types, one for color variants and one for base colors.
 * Each has a shared Empty instance, and equality compares names with EqualsIgnoreCase.
 */
using System.Xml.Serialization;
using LanviRa.Utils.Helpers;

namespace LanviRa.Utils.DesignSystemCfg
{
    public class SupportedColorVariant
    {
        [XmlAttribute("name")]
        public string Name;
        [XmlAttribute("description")]
        public string Description = string.Empty;

        /// <summary>
        /// Unlike SupportedBaseColor.Empty, this field is not readonly, so it can be reassigned.
        /// Every use refers to the one shared instance.
        /// </summary>
        public static SupportedColorVariant Empty = new SupportedColorVariant()
        { Name = DesignSystemOptions.Definitions.ColorVariantDefinition.Light, Description = DesignSystemOptions.Definitions.ColorVariantDefinition.Light };

        /// <summary>
        /// Name must be non-null for hashing, because this calls Name.GetHashCode directly.
        /// </summary>
        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is SupportedColorVariant x && this.Name.EqualsIgnoreCase(x.Name);
        }

        public override string ToString()
        {
            return Name;
        }
    }
    public class SupportedBaseColor
    {
        [XmlAttribute("name")]
        public string Name;
        [XmlAttribute("description")]
        public string Description = string.Empty;

        /// <summary>
        /// Both the name and the description take the base color's default value.
        /// </summary>
        public static readonly SupportedBaseColor Empty = new SupportedBaseColor()
            { Name = DesignSystemOptions.Definitions.BaseColor.DefaultValue, Description = DesignSystemOptions.Definitions.BaseColor.DefaultValue };

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        /// <summary>
        /// Only the name is compared. Two entries with different descriptions are still equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is SupportedBaseColor x && this.Name.EqualsIgnoreCase(x.Name);
        }
        public override string ToString()
        {
            return Name;
        }
    }
}
