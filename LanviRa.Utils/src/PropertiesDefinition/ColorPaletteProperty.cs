/*
 * Declares the object-reference property "idColorPalette" with the theme color palette display
 * name, exposed through a singleton and its PropDefinition.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class ColorPaletteProperty : KBObjectReferenceProperty
    {
        /// <summary>
        /// This is safe to read at any time, because the static constructor assigns Instance before
        /// any static member is touched.
        /// </summary>
        public static PropDefinition PropertyDefinition
        {
            get
            {
                return Instance.Definition;
            }
        }
        public static ColorPaletteProperty Instance { get; private set; }
        static ColorPaletteProperty()
        {
            Instance = new ColorPaletteProperty();
        }

        private ColorPaletteProperty() : base("idColorPalette", Artech.Genexus.Common.Properties.Theme.ColorPalette_DisplayName) { }
    }
}
