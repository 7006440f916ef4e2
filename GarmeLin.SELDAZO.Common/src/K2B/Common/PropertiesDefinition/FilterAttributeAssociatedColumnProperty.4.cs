/*
 * Defines a string property on a filter element that names the grid column (an attribute element)
 * it is tied to, with one shared static instance supplying the definition. A nested resolver shows
 * the property only when the enclosing Filter's parent has an "Attributes" child and displayIn is
 * GridColumn. A second resolver builds the default and the choice list from the same candidates:
 * visible attributes under the Filter parent's attributes element. The default is the candidate
 * whose attributeReference matches the element's basedOnReference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Properties;
using Artech.Common.Exceptions;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Exceptions;
using Artech.Packages.Patterns.Objects;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using GarmeLin.K2B.Common.Helpers;
using GarmeLin.K2B.Common.Resolvers;

namespace GarmeLin.K2B.Common.PropertiesDefinition
{
    public class FilterAttributeAssociatedColumnProperty : Property<string>
	{
        #region Static Members

        public static FilterAttributeAssociatedColumnProperty Instance { get; private set; }

        /// <summary>
        /// Runs once before first use, so Instance and PropertyDefinition are ready before any
        /// other member is accessed.
        /// </summary>
        static FilterAttributeAssociatedColumnProperty()
        {
            Instance = new FilterAttributeAssociatedColumnProperty();
        }

        public static PropDefinition PropertyDefinition => Instance.Definition;

        private class LocalVisibleResolver : IVisibleResolver
        {
            public string[] GetDependencies()
            {
                return new string[] { "displayIn" };
            }
            public bool IsVisible(IPropertyBag properties)
            {
                PatternInstanceElement el = ResolversHelper.GetPatternElement(properties).Parent;
                // Precondition: the element must have an ancestor of type "Filter"; the loop
                // climbs parents until it reaches one.
                while (el.Type != "Filter")
                {
                    el = el.Parent;
                }
                if (!el.Parent.Children.Any(c => c.Type == "Attributes"))
                {
                    return false;
                }
                // Example: with an Attributes sibling present and displayIn set to GridColumn, the
                // property shows; any other displayIn value hides it.
                return properties.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.GridColumn;
            }
        }
        public class LocalDefaultAndValuesResolver : IDefaultResolver, IValuesResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = null;
                KBModel model = ResolverHelper.GetModel(properties);
                PatternInstanceElement el = ResolversBasicFunctions.GetPatternInstanceElementFromProperties(properties);
                // The candidate whose attributeReference equals this filter's basedOnReference
                // becomes the default column.
                PatternInstanceElement columnElement = GetAssociatedColumnCandidates(el)
                     ?.FirstOrDefault(att => att.Attributes.GetPropertyValue<KBObjectReference>("attributeReference") ==
                                             el.Attributes.GetPropertyValue<KBObjectReference>("basedOnReference"));
                // With no match the default is the empty string, the same blank entry
                // GetColumnNames lists first, and true is returned. With a match, false is
                // returned only if the name resolves to null.
                value = columnElement == null
                    ? string.Empty
                    : columnElement.Attributes.GetPropertyValue<KBObjectReference>("attributeReference")?.GetName(model);
                return value != null;
            }

            public string[] GetDependencies()
            {
                // The default is recomputed when basedOn changes, because the match depends on
                // basedOnReference.
                return new string[] { "basedOn" };
            }
            public string GetNameFromValue(object value)
            {
                return value as string;
            }

            public object GetValueFromName(string name)
            {
                return name;
            }
            /// <summary>
            /// Only one column can be chosen.
            /// </summary>
            public bool GetNonExclusiveValuesSupported()
            {
                return false;
            }

            public static IEnumerable<string> GetColumnNames(IPropertyBag properties)
            {
                return GetColumnNames(ResolversBasicFunctions.GetPatternInstanceElementFromProperties(properties));
            }

            public static IEnumerable<string> GetColumnNames(PatternInstanceElement el)
            {
                KBModel model = ResolverHelper.GetModel(el.Instance.Model);
                // The blank first entry lets the user leave the filter unassociated with any
                // column.
                yield return string.Empty;
                foreach (PatternInstanceElement column in GetAssociatedColumnCandidates(el))
                    yield return column.Attributes.GetPropertyValue<KBObjectReference>("attributeReference").GetName(model);
                yield break;
            }

            private static IEnumerable<PatternInstanceElement> GetAssociatedColumnCandidates(object el)
            {
                // Climbs to the Filter ancestor the same way the visibility check does.
                PatternInstanceElement el2 = ((PatternInstanceElement)el).Parent;
                while (el2.Type != "Filter")
                {
                    el2 = el2.Parent;
                }
                // If the Filter's parent has no attributes element, there are no candidates and
                // only the blank choice is offered.
                PatternInstanceElement attributesEl = el2.Parent.SelectSingleElement("./attributes");
                if (attributesEl == null)
                    return Enumerable.Empty<PatternInstanceElement>();
                // An attribute qualifies when visible is true and useInWorkWith is either absent
                // or true.
                return attributesEl.SelectElements("./attribute").Where(att => att.Attributes.GetPropertyValue<bool>("visible") && (att.Attributes.GetProperty("useInWorkWith") == null || att.Attributes.GetPropertyValue<bool>("useInWorkWith")));
            }

            public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
            {
                // Each entry uses the column name as both its display name and its value.
                return GetColumnNames(properties).Select(s => new ValuesItem(s, s));
            }
        }
        #endregion
    }
}
