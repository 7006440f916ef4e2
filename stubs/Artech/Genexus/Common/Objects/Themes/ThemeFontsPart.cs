// Stand-in for the host IDE SDK: the fonts part of a theme.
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
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-9000-000000000102")]
    public class ThemeFontsPart : KBObjectPart
    {
        public ThemeFontsPart(KBObject obj) : base(obj) { }

        public ThemeFontCollection Fonts { get; } = new ThemeFontCollection();
    }
}
