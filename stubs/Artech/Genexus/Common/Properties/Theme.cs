// Stand-in for the host IDE SDK: property names of themes.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Properties
{
    public static partial class Theme
    {
        public const string ColorPalette_DisplayName = "ColorPalette";
    }
}
