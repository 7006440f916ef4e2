/*
 * Defines a filter attribute's DisplayIn property, which defaults to Grid and is shown only when
 * the enclosing filter has an attributes list beside it under the same parent.
 */
using System;
using System.Linq;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Artech.Common.Properties;
using GarmeLin.K2B.Common.Helpers;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.K2B.Common.PropertiesDefinition
{
    public class FilterAttributeDisplayInProperty : Property<FilterDisplayIn_Enum>
    {
        public static PropDefinition PropertyDefinition { get { return Instance.Definition; } }

        protected FilterAttributeDisplayInProperty() : base(PropertyKeys.DisplayIn, PropertyDescriptions.DisplayIn)
        {
            Category = PropertyCategories.Form;
            DefaultResolver = new LocalDefaultResolver();
            VisibleResolver = new LocalVisibleResolver();
        }
        static public FilterAttributeDisplayInProperty Instance { get; } = new FilterAttributeDisplayInProperty();

        #region LocalResolver
        private class LocalDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // Grid is returned for every element, and there are no dependencies, so this
                // default never changes.
                value = FilterDisplayIn_Enum.Grid;
                return true;
            }

            public string[] GetDependencies()
            {
                return new string[] { };
            }
        }

        private class LocalVisibleResolver : IVisibleResolver
        {
            public string[] GetDependencies()
            {
                // No dependencies, because visibility follows the element tree rather than other
                // property values.
                return new string[] {};
            }

            public bool IsVisible(IPropertyBag properties)
            {
                PatternInstanceElement el = properties.GetPatternElement();
                PatternInstanceElement current = el.Parent;

                // Climbs to the first Filter ancestor, which the element is expected to have.
                while (current.Type != ElementKeys.Filter)
                {
                    current = current.Parent;                    
                }

                // Uses the same test the associated-column and relative-position settings make
                // before they read DisplayIn.
                return current.Parent.Children.Any(c => c.Type == ElementKeys.Attributes);
            }
        }
        #endregion

    }
}
