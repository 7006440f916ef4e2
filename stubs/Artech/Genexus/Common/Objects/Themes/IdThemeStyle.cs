// Stand-in for the host IDE SDK: an element id style of a theme.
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
    public class IdThemeStyle : ThemeStyle
    {
        public IdThemeStyle(ThemeStylesPart part, ThemeStyle parent) : base(part, parent) { }
    }
}
