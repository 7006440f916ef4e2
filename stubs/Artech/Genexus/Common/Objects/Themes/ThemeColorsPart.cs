// Stand-in for the host IDE SDK: the colors part of a color palette.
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
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-9000-000000000103")]
    public class ThemeColorsPart : KBObjectPart
    {
        public ThemeColorsPart(KBObject obj) : base(obj) { }

        public ThemePaletteColorCollection PaletteColors { get; } = new ThemePaletteColorCollection();
    }
}
