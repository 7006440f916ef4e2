// Stand-in for the host IDE SDK: the styles part of a theme: its styles and responsive rules.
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
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-9000-000000000101")]
    public class ThemeStylesPart : KBObjectPart
    {
        public ThemeStylesPart(KBObject obj) : base(obj)
        {
            Styles = new ThemeStyleCollection();
            ResponsiveRules = new ThemeResponsiveRuleCollection();
        }

        public Theme Theme => KBObject as Theme;

        /// <summary>The root styles.</summary>
        public ThemeStyleCollection Styles { get; }
        public ThemeResponsiveRuleCollection ResponsiveRules { get; }

        /// <summary>Every style, roots and their children, depth first.</summary>
        public IEnumerable<ThemeStyle> GetAllStyles()
        {
            var stack = new Stack<ThemeStyle>(Styles.AsEnumerable().Reverse());
            while (stack.Count > 0)
            {
                ThemeStyle s = stack.Pop();
                yield return s;
                foreach (ThemeStyle c in s.Styles.AsEnumerable().Reverse())
                    stack.Push(c);
            }
        }

        public ThemeStyle GetStyle(string name) => GetAllStyles().FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
    }
}
