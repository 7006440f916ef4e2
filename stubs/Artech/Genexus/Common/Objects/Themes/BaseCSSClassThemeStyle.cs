// Stand-in for the host IDE SDK: the variant of a class style for a responsive rule.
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
    public class BaseCSSClassThemeStyle : ClassThemeStyle
    {
        public BaseCSSClassThemeStyle(ThemeStylesPart part, ThemeStyle parent) : base(part, parent) { }

        public static string GetResponsiveRuleId(ThemeStyle style) => style?.RuleId;
    }
}
