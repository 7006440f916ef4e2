// Stand-in for the host IDE SDK: a style of a theme class object (a class with a base class).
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
    public class GxClassThemeStyle : ClassThemeStyle
    {
        public GxClassThemeStyle(ThemeStylesPart part, ThemeStyle parent, string baseClass) : base(part, parent)
        {
            BaseClass = baseClass;
        }

        /// <summary>The styles under this one, at every depth.</summary>
        public IEnumerable<ThemeStyle> GetAllStyles() => Styles.SelectMany(s => new[] { s }.Concat(s is GxClassThemeStyle g ? g.GetAllStyles() : Enumerable.Empty<ThemeStyle>())).ToList();

    }
}
