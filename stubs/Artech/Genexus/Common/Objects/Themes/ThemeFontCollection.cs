// Stand-in for the host IDE SDK: the fonts of a theme.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common.Objects.Themes
{
    public class ThemeFontCollection : List<ThemeFont>
    {
    }
}
