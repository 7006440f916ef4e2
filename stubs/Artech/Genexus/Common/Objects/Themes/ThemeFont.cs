// Stand-in for the host IDE SDK: a font of a theme.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Themes.CustomTypes;

namespace Artech.Genexus.Common.Objects.Themes
{
    public class ThemeFont : PropertiesObject
    {
        public ThemeFont(ThemeFontsPart part)
        {
            Part = part;
        }

        public ThemeFontsPart Part { get; }
        public string Name { get; set; }
        public PropertiesObject Properties => this;
    }
}
