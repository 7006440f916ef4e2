/*
 * Holds a named color scheme as XML-serializable data: the scheme name is the "name" attribute,
 * and each color is a "color" element inside "colors" with "name" and "htmlColor" attributes.
 * Lookups scan the list for the first exact, case-sensitive name match. Clone builds new
 * ColorDescription objects, so editing the copy leaves the original untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace LanviRa.Utils
{
    public class ColorSchemeDescription
    {
        [XmlAttribute("name")]
        public string Name;

        [XmlArray("colors")]
        [XmlArrayItem("color")]
        public List<ColorDescription> Colors;

        public ColorDescription GetColor(string colorName)
        {
            // Returns null when no color has that name; if a name is repeated, the earliest entry
            // is returned.
            return Colors.FirstOrDefault(x => x.Name == colorName);
        }

        public string GetHtmlColor(string colorName)
        {
            var c = GetColor(colorName);
            // An unknown color name gives null rather than an exception.
            return c?.HtmlColorString;
        }

        public ColorSchemeDescription()
        {
            // The list starts empty, so GetColor and Clone work on a freshly built instance.
            Colors = new List<ColorDescription>();
        }

        public ColorSchemeDescription Clone()
        {
            var clone = new ColorSchemeDescription();
            clone.Name = this.Name;
            foreach (var item in this.Colors)
            {
                clone.Colors.Add(new ColorDescription()
                {
                    Name = item.Name,
                    HtmlColorString = item.HtmlColorString
                });
            }
            return clone;
        }
        public override string ToString()
        {
            // A scheme without a name shows as an empty string.
            return Name ?? "";
        }
    }

    public class ColorDescription
    {
        [System.Xml.Serialization.XmlAttribute("name")]
        public string Name;

        [System.Xml.Serialization.XmlAttribute("htmlColor")]
        public string HtmlColorString;

        public override string ToString()
        {
            return String.Format("{0}", this.Name);
        }
    }
}
