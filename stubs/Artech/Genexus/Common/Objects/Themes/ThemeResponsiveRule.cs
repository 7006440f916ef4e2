// Stand-in for the host IDE SDK: a responsive rule (media query) of a theme.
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
    public class ThemeResponsiveRule : PropertiesObject
    {
        public ThemeResponsiveRule(ThemeStylesPart part)
        {
            Part = part;
            RuleId = Guid.NewGuid().ToString();
        }

        public ThemeStylesPart Part { get; }
        public string RuleId { get; set; }
        public string RuleName { get; set; }
        public string Name => RuleName;
        public PropertiesObject Properties => this;
    }
}
