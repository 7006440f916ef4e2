/*
 * Publishes one shared definition for an object-reference property keyed "idColorPalette". Callers
 * reach it through the static Instance or PropertyDefinition, and the private constructor blocks
 * any other instance.
 */
using Artech.Genexus.Common.Properties;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class ColorPaletteProperty : KBObjectReferenceProperty
    {
        public static ColorPaletteProperty Instance { get; private set; } = new ColorPaletteProperty();

        public static PropDefinition PropertyDefinition => Instance.Definition;

        private ColorPaletteProperty()
            : base("idColorPalette", Artech.Genexus.Common.Properties.Theme.ColorPalette_DisplayName)
        { }     

    }
}
