/*
 * Keeps a named, ordered list of entries that pair a color name with an HTML color string. Lookups
 * scan the list and return the first match. The dictionary view is rebuilt on every read, and
 * Clone gives a copy whose entries can be edited without touching the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Common.ThemesManagment
{
    public class ColorScheme
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ColorScheme(string name)
        {
            Name = name;
            m_Colors = new List<SchemeColor>();
        }

        public readonly String Name;
        /// <summary>
        /// Entries keep insertion order and may repeat a name, because AddColor does not check for
        /// duplicates.
        /// </summary>
        private readonly List<SchemeColor> m_Colors;
        public IEnumerable<SchemeColor> Colors
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Returns the backing list itself, so callers see later AddColor calls, and adding
                // a color while enumerating throws InvalidOperationException.
                return m_Colors;
            }
        }
        public Dictionary<string, string> ColorsDictionary
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Rebuilt on each read. Two colors with the same name, or a null name, make Add
                // throw ArgumentException.
                Dictionary<string, string> dic = new Dictionary<string, string>();
                foreach (SchemeColor color in Colors)
                {
                    dic.Add(color.Name, color.HtmlColor);
                }
                return dic;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddColor(String colorName, String htmlColor)
        {
            m_Colors.Add(new SchemeColor(colorName, htmlColor));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasColor(String colorName)
        {
            // A color added with a null HtmlColor counts as absent here, because GetHtmlColor then
            // returns null.
            return (GetHtmlColor(colorName) != null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public String GetHtmlColor(String colorName)
        {
            // The name match is ordinal and case-sensitive, and with duplicates the earliest-added
            // entry wins.
            SchemeColor colorToFind = m_Colors.FirstOrDefault(x => x.Name == colorName);
            return (colorToFind == null) ? null : colorToFind.HtmlColor;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ColorScheme Clone()
        {
            ColorScheme colorScheme = new ColorScheme(Name);
            foreach (SchemeColor color in m_Colors)
            {
                // New SchemeColor objects are made so that setting HtmlColor on the copy leaves
                // this scheme unchanged.
                colorScheme.m_Colors.Add(new SchemeColor(color.Name, color.HtmlColor));
            }
            return colorScheme;
        }
    }

    public class SchemeColor
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SchemeColor(string name, string htmlColor)
        {
            Name = name;
            HtmlColor = htmlColor;
        }

        public readonly String Name;
        public string HtmlColor;
    }
}
