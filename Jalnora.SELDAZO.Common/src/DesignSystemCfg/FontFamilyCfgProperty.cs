/*
 * Describes the font-family CSS property, whose possible values are the font names of an assigned
 * theme.
 */
using System.Collections;
using System.Collections.Generic;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Common.DesignSystemCfg
{
    public class FontFamilyCfgProperty : CfgProperty
    {
        public override string BaseCssPropertyName => "font-family";
        public override string BaseClassPropertyName => "font_family";
        public Theme Theme { get; set; }

        public IEnumerable<string> Values
        {
            get
            {
                // Theme must be set before enumerating; as an iterator, it reads the theme's fonts
                // each time enumeration starts, not when Values is read.
                foreach (Artech.Genexus.Common.Objects.Themes.ThemeFont font in Theme.ThemeFonts.Fonts)
                {
                    yield return font.Name;
                }
            }
        }
    }
}
