/*
 * Holds a named color scheme as XML-serializable data: a list of name-to-HTML-color entries that
 * can be looked up by name and deep-copied.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;

namespace Jalnora.SELDAZO.Common.DesignSystemConfiguration
{
    public class ColorSchemeDescription
    {
        [XmlAttribute("name")]
        public string Name;

        [XmlArray("colors"), XmlArrayItem("color")]
        public List<ColorDescription> Colors = new List<ColorDescription>();

        public string GetHtmlColor(string colorName)
        {
            // Matching is exact and case-sensitive, and with duplicate names the first entry in
            // list order wins.
            ColorDescription color = Colors.FirstOrDefault(x => x.Name == colorName);

            // Null comes back both when no entry matches and when the matching entry has no
            // HtmlColorString.
            if (color == null)
                return null;
            return color.HtmlColorString;
        }

        public ColorSchemeDescription Clone()
        {
            ColorSchemeDescription clone = new ColorSchemeDescription()
            {
                Name = this.Name
            };
            // Each entry is copied into a new ColorDescription, so editing the clone's entries
            // leaves this scheme unchanged.
            foreach (ColorDescription item in this.Colors)
            {
                clone.Colors.Add(new ColorDescription() { Name = item.Name, HtmlColorString = item.HtmlColorString });
            }
            return clone;
        }

        public override string ToString()
        {
            return string.Format("{0}", this.Name);
        }
    }

    /// <summary>
    /// One entry of a scheme, read from the name and htmlColor attributes of a color element.
    /// </summary>
    public class ColorDescription
    {
        [XmlAttribute("name")]
        public string Name;

        [XmlAttribute("htmlColor")]
        public string HtmlColorString;

        public override string ToString()
        {
            return string.Format("{0}", Name);
        }
    }
}
