/*
 * Defines a filter attribute's associated-column setting as a string chosen from the attributes
 * list next to the enclosing filter. Both resolvers start from the element that owns the property
 * bag, climb to its first Filter ancestor, and then look under that filter's parent for an
 * attributes child. The setting is visible only when that list exists and DisplayIn is
 * AdvancedFilters. The default-and-values resolver builds the choices from that list, puts an
 * empty name first, and defaults to the candidate the filter attribute is based on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using LanviRa.Utils;
using GarmeLin.K2B.Common.Helpers;
using GarmeLin.K2B.Common.Resolvers;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Artech.Common.Collections;

namespace GarmeLin.K2B.Common.PropertiesDefinition
{
    public class FilterAttributeAssociatedColumnProperty : Property<string>
    {
        /// <summary>
        /// Returns the definition held by the shared Instance, so callers reuse the singleton and
        /// build no new property.
        /// </summary>
        public static PropDefinition PropertyDefinition { get { return Instance.Definition; } }


        /// <summary>
        /// One resolver type supplies both the default and the value list, so the default is always
        /// a listed name or the empty string.
        /// </summary>
        public FilterAttributeAssociatedColumnProperty() : base(PropertyKeys.AssociatedColumn, PropertyDescriptions.AssociatedColumn)
        {
            Category = PropertyCategories.Form;
            VisibleResolver = new LocalVisibleResolver();
            DefaultResolver = new LocalDefaultAndValuesResolver();
            ValuesResolver = new LocalDefaultAndValuesResolver();
        }
        static public FilterAttributeAssociatedColumnProperty Instance { get; } = new FilterAttributeAssociatedColumnProperty();


        private class LocalVisibleResolver : IVisibleResolver
        {
            public string[] GetDependencies()
            {
                // Lists DisplayIn so visibility is worked out again whenever that setting changes.
                return new string[] { PropertyKeys.DisplayIn };
            }

            /// <summary>
            /// The climb relies on the element having a Filter ancestor and stops at the first one
            /// it meets.
            /// </summary>
            public bool IsVisible(IPropertyBag properties)
            {
                PatternInstanceElement el = properties.GetPatternElement();
                PatternInstanceElement current = el.Parent;

                while (current.Type != ElementKeys.Filter)
                {
                    current = current.Parent;
                }

                if (current.Type == ElementKeys.Filter)
                {
                    // If the filter's parent has no attributes child, the result is false whatever
                    // DisplayIn holds.
                    if (current.Parent.Children.Any(c => c.Type == ElementKeys.Attributes))
                    {
                        return properties.GetPropertyValue<FilterDisplayIn_Enum>(PropertyKeys.DisplayIn) == FilterDisplayIn_Enum.AdvancedFilters;
                    }
                }

                return false;
            }
        }

        public class LocalDefaultAndValuesResolver : IDefaultResolver, IValuesResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = null;
                KBModel model = properties.GetModel();
                
                PatternInstanceElement el = ResolversBasicFunctions.GetPatternInstanceElementFromProperties(properties);
                // Picks the candidate whose attribute reference equals this element's based-on
                // reference. For example, a filter based on attribute X defaults to X's name when
                // X is a candidate, and to the empty string otherwise.
                var picked= GetAssociatedColumnCandidates(el).FirstOrDefault(att =>att.Attributes.GetPropertyValue<KBObjectReference>(PatternKeys.AttributeProperty_attributeReference) == el.Attributes.GetPropertyValue<KBObjectReference>(PatternKeys.AttributeProperty_basedOnReference));
                value = picked != null ? picked.Attributes.GetPropertyValue<KBObjectReference>(PatternKeys.AttributeProperty_attributeReference)?.GetName(model) : string.Empty;
                // Reports no default only when a candidate matched but its name came out null.
                return value != null;
            }

            public string[] GetDependencies()
            {
                // Listed because the match in GetDefaultValue depends on basedOn.
                return new string[] { PatternKeys.AttributeProperty_basedOn};
            }

            public string GetNameFromValue(object value)
            {
                return value as string;
            }

            public object GetValueFromName(string name)
            {
                return name;
            }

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
                KBModel model = el.Instance.Model.GetModel();
                // The empty name always comes first, so the list always holds the value the
                // default falls back to when nothing matches.
                yield return string.Empty;
                foreach (PatternInstanceElement attribute in GetAssociatedColumnCandidates(el))
                {
                    yield return attribute.Attributes.GetPropertyValue<KBObjectReference>(PatternKeys.AttributeProperty_attributeReference).GetName(model);
                }
            }

            private static IEnumerable<PatternInstanceElement> GetAssociatedColumnCandidates(PatternInstanceElement el)
            {
                PatternInstanceElement current = el.Parent;

                while (current.Type != ElementKeys.Filter)
                {
                    current = current.Parent;
                }
                // Candidates come from the attributes element beside the filter under the same
                // parent. Without that element the sequence is empty.
                PatternInstanceElement attributes = current.Parent.SelectSingleElement("./attributes");
                if (attributes != null)
                {
                    // Keeps visible attributes whose UseInWorkWith is absent or true. For example,
                    // with A visible, B visible but UseInWorkWith false, and C hidden, only A
                    // remains.
                    return attributes.SelectElements("./attribute").Where(att => att.Attributes.GetPropertyValue<bool>(PatternKeys.AttributeProperty_visible) &&
                        (att.Attributes.GetProperty(PropertyKeys.UseInWorkWith) == null || att.Attributes.GetPropertyValue<bool>(PropertyKeys.UseInWorkWith)));
                }
                return Enumerable.Empty<PatternInstanceElement>(); ;
            }

            public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
            {
                // Each name is used as both display text and stored value, matching
                // GetNameFromValue and GetValueFromName, which pass it through unchanged.
                return GetColumnNames(properties).Select(s => new ValuesItem(s, s));
            }
        }
    }
}
