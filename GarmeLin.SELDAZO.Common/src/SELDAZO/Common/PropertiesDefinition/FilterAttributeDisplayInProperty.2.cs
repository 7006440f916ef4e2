/*
 * Defines a singleton property whose values come from FilterDisplayIn_Enum. The static constructor
 * builds the one object, Instance returns it, and PropertyDefinition exposes that object's
 * Definition. Two nested resolvers hold its rules: one gives the enum's default value, the other
 * shows the property only when the enclosing Filter element has an Attributes element beside it.
 */
using System;
using System.Linq;

using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.Packages.Patterns.Engine.Processors.Elements;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using Jalnora.Udm.Framework.References;
using Jalnora.Udm.Framework;
using Jalnora.Common.Helpers.Structure;

using Jalnora.SELDAZO.SELDAZOCommon;
using LanviRa.Utils;

namespace GarmeLin.SELDAZO.Common.PropertiesDefinition
{
    public class FilterAttributeDisplayInProperty : Property<FilterDisplayIn_Enum>
    {
        private static FilterAttributeDisplayInProperty instance;

        static FilterAttributeDisplayInProperty()
        {
            instance = new FilterAttributeDisplayInProperty();
        }

        public static FilterAttributeDisplayInProperty Instance { get { return instance; } }
        public static PropDefinition PropertyDefinition { get { return Instance.Definition; } }
        private class LocalDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = default(FilterDisplayIn_Enum);
                // A boxed enum value is never null, so this always reports that a default exists.
                return value != null;
            }

            public string[] GetDependencies() { return new string[] { }; }
        }

        private class LocalVisibleResolver : IVisibleResolver
        {
            public string[] GetDependencies() { return new string[] { }; }

            public bool IsVisible(IPropertyBag properties)
            {
                // Starts at the parent of the bag's element and climbs until it reaches a node
                // typed Filter; the walk assumes such an ancestor exists.
                PatternInstanceElement instanceElement = properties.GetPatternElement().Parent;
                while (instanceElement.Type != "Filter")
                    instanceElement = instanceElement.Parent;
                return instanceElement.Parent.Children.Any(c => c.Type == "Attributes");
            }
        }
    }
}
