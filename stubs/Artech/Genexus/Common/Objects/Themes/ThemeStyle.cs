// Stand-in for the host IDE SDK: a style of a theme: a name, a parent, child styles and property values.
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
    public abstract class ThemeStyle : PropertiesObject
    {
        protected ThemeStyle(ThemeStylesPart part, ThemeStyle parent)
        {
            Part = part;
            Parent = parent;
            EntityGuid = Guid.NewGuid();
        }

        public ThemeStylesPart Part { get; }
        public Theme Theme => Part?.Theme;
        public KBObject KBObject => Part?.KBObject;
        public virtual string Name { get; set; }
        public ThemeStyle Parent { get; set; }
        public Guid EntityGuid { get; set; }

        /// <summary>The styles nested in this one.</summary>
        public ThemeStyleCollection Styles { get; } = new ThemeStyleCollection();

        /// <summary>The variants of this style for responsive rules.</summary>
        public ThemeStyleCollection ResponsiveStyles { get; } = new ThemeStyleCollection();

        /// <summary>The responsive rule (its RuleId) a responsive variant applies to.</summary>
        public string RuleId { get; set; }

        /// <summary>The theme class object behind a class style (null for other styles).</summary>
        public ThemeClass Entity { get; set; }

        /// <summary>A style the theme type defines (not one the user added).</summary>
        public bool IsPredefined { get; set; }

        /// <summary>The kind of style, as theme classes record it.</summary>
        public string GetInternalType() => GetType().Name;

        /// <summary>The class a class style derives from (null for a base style).</summary>
        public string BaseClass { get; set; }

        public virtual string BaseClassName => (this as GxClassThemeStyle)?.BaseClass ?? Parent?.BaseClassName;

        public string GetFullName() => Parent == null ? Name : Parent.GetFullName() + "." + Name;

        public PropertiesObject Properties => this;

        public override string ToString() => GetFullName();
    }
}
