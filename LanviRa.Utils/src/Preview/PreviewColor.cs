/*
 * Holds serializable preview color data. PreviewColor records, under a name, the theme class
 * references that use that color. PreviewColorPalette keeps named palette colors. Both lists stay
 * sorted because entries are inserted in order: AddReferrerClass places each reference before the
 * first larger one and drops exact matches, while AddColor sorts by name but keeps duplicates.
 * Load copies a ColorPalette's theme colors into the palette, and equality for both types depends
 * on Name alone.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.IO;
using Artech.Genexus.Common.Objects.Themes;

namespace LanviRa.Utils.Preview
{
    public class PreviewColor
    {
        [XmlAttribute("Name")]
        public string Name;

        [XmlArray("referrerClasses")]
        [XmlArrayItem("referrerClass")]
        public List<ReferrerClass> ReferrerClasses;

        public PreviewColor()
        {
        }

        public PreviewColor(string name):this()
        {
            Name = name;
        }

        /// <summary>
        /// Each item goes through AddReferrerClass, so the list stays sorted and free of matches
        /// whatever order the input arrives in.
        /// </summary>
        public void AddReferrerClasses(IEnumerable<ReferrerClass> referrerClasses)
        {
            foreach (var referrerClass in referrerClasses)
            {
                AddReferrerClass(referrerClass);
            }
        }

        /// <summary>
        /// Lazily yields references whose ThemeName equals themeName under ordinal, case-sensitive
        /// ==. An unset list yields nothing rather than throwing.
        /// </summary>
        public IEnumerable<ReferrerClass> GetColorReferences(string themeName)
        {
            if (ReferrerClasses == null)
            {
                yield break;
            }
            foreach (var referrerClass in ReferrerClasses)
            {
                if (referrerClass.ThemeName == themeName)
                {
                    yield return referrerClass;
                }
            }
        }

        public void AddReferrerClass(ReferrerClass themeClassReference)
        {
            if (ReferrerClasses == null)
            {
                ReferrerClasses = new List<ReferrerClass>();
            }

            // Linear insertion step ordered by ReferrerClass.CompareTo. With keys A and C present,
            // adding B stops at C (comparison > 0) and is inserted at index 1. Adding A again
            // returns at index 0 and leaves the list unchanged.
            for (int i = 0; i < ReferrerClasses.Count; i++)
            {
                int comparison = ReferrerClasses[i].CompareTo(themeClassReference);
                if (comparison == 0)
                {
                    return;
                }

                if (comparison > 0)
                {
                    ReferrerClasses.Insert(i, themeClassReference);
                    return;
                }
            }

            ReferrerClasses.Add(themeClassReference);
        }

        public override bool Equals(object obj)
        {
            // Equality uses Name alone, which matches GetHashCode. Two colors with different
            // referrer lists are therefore equal, and any non-PreviewColor, including null, gives
            // false.
            return (obj as PreviewColor)?.Name.Equals(Name)??false;
        }

        /// <summary>
        /// Orders by Name with culture-sensitive string.CompareTo. PreviewStaticMaps.AddThemeColor
        /// relies on this ordering to keep its colors sorted and to detect an existing color.
        /// </summary>
        public int CompareTo(PreviewColor previewColor)
        {
            return Name.CompareTo(previewColor.Name);
        }

        public override int GetHashCode()
        {
            return 539060726 + EqualityComparer<string>.Default.GetHashCode(Name);
        }
    }

    public class PreviewColorPalette
    {
        [XmlAttribute("name")]
        public string Name;

        [XmlArray("colors")]
        [XmlArrayItem("color")]
        public List<ColorPaletteColor> Colors = new List<ColorPaletteColor>();

        /// <summary>
        /// Unlike AddReferrerClass, an equal name does not stop the scan. A duplicate name is
        /// placed after the existing entries with that name and before the first larger name.
        /// </summary>
        public void AddColor(ColorPaletteColor color)
        {
            for (int i = 0; i < Colors.Count; i++)
            {
                if (Colors[i].Name.CompareTo(color.Name) > 0)
                {
                    Colors.Insert(i, color);
                    return;
                }
            }

            Colors.Add(color);
        }

        /// <summary>
        /// Returns null when no color's name is exactly colorName.
        /// </summary>
        public ColorPaletteColor GetColor(string colorName)
        {
            return Colors.FirstOrDefault(x => x.Name == colorName);
        }

        public void Load( Artech.Genexus.Common.Objects.ColorPalette colorPalette)
        {
            // Each theme palette color becomes a ColorPaletteColor with the same name, an html
            // color string and the alpha, added in name order. Colors already in the palette are
            // not cleared first.
            foreach (var paletteColor in colorPalette.ThemeColors.PaletteColors)
            {
                ColorPaletteColor editorColorPaletteColor = new ColorPaletteColor()
                {
                   Name = paletteColor.Name
                };

                // An empty color falls back to #FFF; otherwise the color's ToString text is used.
                // Alpha is copied in both cases.
                if (paletteColor.Color.Color.IsEmpty)
                {
                    editorColorPaletteColor.HtmlColorString = "#FFF";
                }
                else
                {
                    editorColorPaletteColor.HtmlColorString = paletteColor.Color.ToString();
                }

                editorColorPaletteColor.SetAlpha(paletteColor.Color.Alpha);
                AddColor(editorColorPaletteColor);
            }
        }

        public override bool Equals(object obj)
        {
            // Palettes compare by Name only, so PreviewStaticMaps.AddColorPalette treats
            // same-named palettes as duplicates whatever colors they hold.
            if (obj is PreviewColorPalette)
            {
                return (obj as PreviewColorPalette).Name == Name;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // A null Name hashes to 0, which stays consistent with Equals treating two null-named
            // palettes as equal.
            if (Name == null)
            {
                return 0;
            }

            return Name.GetHashCode();
        }
    }
}
