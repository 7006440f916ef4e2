/*
 * Keeps a color scheme in memory as an ordered list of name and HTML-color pairs, added through
 * AddColor and read back by name or all together. Name lookup returns the first exact match.
 * ColorsDictionary builds a new map on every access. Clone copies each pair into new SchemeColor
 * objects, because HtmlColor is writable and a shared instance would let edits to the copy leak
 * into the original. ThemeColor is a separate name-and-description pair.
 */
using System.Collections.Generic;
using System.Linq;

namespace LanviRa.Utils.ThemesManagement
{
        public class ColorScheme
    {
        public readonly string Name;
        private readonly List<SchemeColor> m_Colors;

        public IEnumerable<SchemeColor> Colors => m_Colors;

        public Dictionary<string, string>  ColorsDictionary
        {
            get
            {
                var CD = new Dictionary<string, string>();
                foreach (var item in Colors)
                {
                    // Add needs unique keys, so a repeated color name raises ArgumentException
                    // here, whereas GetHtmlColor just returns the first match.
                    CD.Add(item.Name, item.HtmlColor);
                }
                return CD;
            }
        }


        public ColorScheme(string name)
        {
            m_Colors = new List<SchemeColor>();
            Name = name;
        }

        public void AddColor(string colorName, string htmlColor)
        {
            m_Colors.Add(new SchemeColor(colorName, htmlColor));
        }

        public bool HasColor(string colorName)
        {
            // A color stored with a null HtmlColor counts as absent.
            return GetHtmlColor(colorName) != null;
        }

        public string GetHtmlColor(string colorName)
        {
            var c = m_Colors.FirstOrDefault(x => x.Name == colorName);
            return c?.HtmlColor;
        }

        public ColorScheme Clone()
        {
            var clone = new ColorScheme(this.Name);

            foreach (var item in this.m_Colors)
            {
                clone.m_Colors.Add(new SchemeColor(item.Name, item.HtmlColor));
            }
            return clone;
        }
    }

    public class SchemeColor
    {
        public readonly string Name;
        public string HtmlColor;

        public SchemeColor(string name, string htmlColor)
        {
            Name = name;
            HtmlColor = htmlColor;
        }
    }

    public class ThemeColor
    {
        public string Name { get; set; }
        public string Description { get; set; }

        public ThemeColor(string name, string description)
        {
            Name = name;
            Description = description;
        }
    }
}
