// Stand-in for the host IDE SDK: a custom class style of a theme.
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
    public class ClassThemeStyle : ThemeStyle
    {
        public ClassThemeStyle(ThemeStylesPart part, ThemeStyle parent) : base(part, parent) { }
    }
}
