/*
 * Root of an XML document that records which files stand for preview images, objects, color
 * palettes and colors, with add and lookup methods for each list. The add methods reject
 * duplicates using each element type's Equals and report whether anything was added. Lookups
 * return the first match or null. Colors alone starts null; it is created and kept sorted on the
 * first AddThemeColor. GetObjectByFileName maps a file name back to the object's type, theme and
 * name.
 */
using System.Linq;
using System.Xml.Serialization;

namespace LanviRa.Utils.Preview.StaticMaps
{
    [XmlRoot("PreviewStaticMaps")]
    public class PreviewStaticMaps
    {
        /// <summary>
        /// Images
        /// </summary>
        [XmlArray("images")]
        [XmlArrayItem("image")]
        public System.Collections.Generic.List<ImageControlStaticMap> Images = new System.Collections.Generic.List<ImageControlStaticMap>();

        /// <summary>
        /// Objects
        /// </summary>
        [XmlArray("objects")]
        [XmlArrayItem("object")]
        public System.Collections.Generic.List<ObjectStaticMap> Objects = new System.Collections.Generic.List<ObjectStaticMap>();

        /// <summary>
        /// ColorPalettes
        /// </summary>
        [XmlArray("colorPalettes")]
        [XmlArrayItem("colorPalette")]
        public System.Collections.Generic.List<PreviewColorPalette> ColorPalettes = new System.Collections.Generic.List<PreviewColorPalette>();

        /// <summary>
        /// Colors
        /// </summary>
        [XmlArray("colors")]
        [XmlArrayItem("color")]
        public System.Collections.Generic.List<PreviewColor> Colors;

        /// <summary>
        /// ObjectType
        /// </summary>
        public enum ObjectType
        {
            /// <summary>
            /// Image
            /// </summary>
            img,

            /// <summary>
            /// Theme
            /// </summary>
            theme,

            /// <summary>
            /// Color palette
            /// </summary>
            colpal,
        }

        /// <summary>
        /// Duplicates are judged by FileName only, since ImageControlStaticMap keeps FileStaticMap
        /// equality. A second control mapped to a file already in the list is refused.
        /// </summary>
        public bool AddImage(ImageControlStaticMap image)
        {
            if (!Images.Contains(image))
            {
                Images.Add(image);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Matches control and class names exactly and returns the FileName of the first hit, or
        /// null.
        /// </summary>
        public string GetImageFileName(string controlName, string className)
        {
            return Images.FirstOrDefault(x => x.ControlName == controlName && x.ClassName == className)?.FileName;
        }

        /// <summary>
        /// Contains uses each listed entry's Equals: type plus qualified name for plain entries,
        /// and theme plus qualified name for an ImageStaticMap.
        /// </summary>
        public bool AddObject(ObjectStaticMap @object)
        {
            if (!Objects.Contains(@object))
            {
                Objects.Add(@object);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Palettes count as duplicates when their names match; their colors are not compared.
        /// </summary>
        public bool AddColorPalette(PreviewColorPalette colorPalette)
        {
            if (!ColorPalettes.Contains(colorPalette))
            {
                ColorPalettes.Add(colorPalette);
                return true;
            }

            return false;
        }

        public PreviewColorPalette GetColorPaletteByName(string qualifiedName)
        {
            return ColorPalettes.FirstOrDefault(x => x.Name == qualifiedName);
        }

        public bool GetObjectByFileName(string fileName, out ObjectType type, out string themeName, out string qualifiedName)
        {
            // The outputs default to img, null and null, so callers get defined values on a miss.
            type = ObjectType.img;
            themeName = null;
            qualifiedName = null;
            // The file name is compared through Strings.EqualsIgnoreCase, while the other lookups
            // here use ==.
            ObjectStaticMap objectStaticMap = Objects.FirstOrDefault(x => LanviRa.Utils.Helpers.Strings.EqualsIgnoreCase(x.FileName, fileName));
            if (objectStaticMap != null)
            {
                type = objectStaticMap.Type;
                qualifiedName = objectStaticMap.QualifiedName;

                // themeName is filled only for ImageStaticMap entries and stays null for other
                // object types.
                if (objectStaticMap is ImageStaticMap imageStaticMap)
                {
                    themeName = imageStaticMap.ThemeName;
                }
                return true;
            }

            return false;
        }

        public ObjectStaticMap GetObject(ObjectType type, string qualifiedName)
        {
            return Objects.FirstOrDefault(x => x.Type == type && x.QualifiedName == qualifiedName);
        }

        /// <summary>
        /// Matches img entries by theme name and qualified name, and casts the hit to
        /// ImageStaticMap.
        /// </summary>
        public ImageStaticMap GetObject(string themeName, string qualifiedName)
        {
            return Objects.FirstOrDefault(x =>
                x.Type == ObjectType.img && (x as ImageStaticMap)?.ThemeName == themeName &&
                x.QualifiedName == qualifiedName) as ImageStaticMap;
        }

        /// <summary>
        /// Keeps Colors sorted by PreviewColor.CompareTo. With Blue and Red present, adding Green
        /// inserts it at index 1 and returns true. Adding Blue again returns false and leaves the
        /// list unchanged.
        /// </summary>
        public bool AddThemeColor(PreviewColor themeColor)
        {
            if (Colors == null)
            {
                Colors = new System.Collections.Generic.List<PreviewColor>();
            }

            for (int i = 0; i < Colors.Count; i++)
            {
                int comparison = Colors[i].CompareTo(themeColor);
                if (comparison == 0)
                {
                    return false;
                }

                if (comparison > 0)
                {
                    Colors.Insert(i, themeColor);
                    return true;
                }
            }

            Colors.Add(themeColor);
            return true;
        }

        /// <summary>
        /// Returns null when the list was never created or no name matches. Names are matched with
        /// culture-sensitive CompareTo rather than ==.
        /// </summary>
        public PreviewColor GetPreviewColor(string colorName)
        {
            if (Colors == null)
            {
                return null;
            }

            return Colors.FirstOrDefault(x => x.Name.CompareTo(colorName) == 0);
        }
    }
}
