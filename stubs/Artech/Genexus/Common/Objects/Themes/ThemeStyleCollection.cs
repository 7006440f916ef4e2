// Stand-in for the host IDE SDK: a list of theme styles.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common.Objects.Themes
{
    public class ThemeStyleCollection : List<ThemeStyle>
    {
    }
}
