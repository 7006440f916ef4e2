// Stand-in for the host IDE SDK: the colors of a color palette.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common.Objects.Themes
{
    public class ThemePaletteColorCollection : List<PaletteColor>
    {
    }
}
