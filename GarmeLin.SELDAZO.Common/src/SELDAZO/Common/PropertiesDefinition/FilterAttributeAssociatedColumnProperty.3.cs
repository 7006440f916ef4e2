/*
 * Supplies a string property that names a column for a filter, taken from the attributes beside
 * the filter's enclosing Filter element. The visibility resolver shows the property only when that
 * Filter's parent has an Attributes child and displayIn is ViewInWorkWith. The default-and-values
 * resolver draws on one candidate list: the values offer an empty entry followed by each
 * candidate's name. The default is the candidate whose attribute matches the element's basedOn
 * reference.
 */
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Resolvers;
using LanviRa.Utils;

namespace GarmeLin.SELDAZO.Common.PropertiesDefinition
{
    public class FilterAttributeAssociatedColumnProperty : Property<string>
    {
        /// <summary>
        /// A single shared instance, whose definition is exposed through PropertyDefinition.
        /// </summary>
        public static FilterAttributeAssociatedColumnProperty Instance { get; } = new FilterAttributeAssociatedColumnProperty();
        public static PropDefinition PropertyDefinition => Instance.Definition;

        private class LocalVisibleResolver : IVisibleResolver
        {
            public string[] GetDependencies()
            {
                // Visibility is re-evaluated whenever displayIn changes.
                return new[] { "displayIn" };
            }

            public bool IsVisible(IPropertyBag properties)
            {
                PatternInstanceElement el = ResolversHelper.GetPatternElement(properties).Parent;
                // Climbs from the parent to the nearest ancestor of Type "Filter", so filters
                // nested at any depth resolve to their enclosing Filter.
                while (el.Type != "Filter")
                {
                    el = el.Parent;
                }

                // With no Attributes sibling under the Filter's parent there is no column to
                // associate, so the property is hidden whatever displayIn says.
                if (!el.Parent.Children.Any(c => c.Type == "Attributes"))
                    return false;

                FilterDisplayIn_Enum displayIn = properties.GetPropertyValue<FilterDisplayIn_Enum>("displayIn");

                return displayIn == FilterDisplayIn_Enum.ViewInWorkWith;
            }
        }

        public class LocalDefaultAndValuesResolver : IDefaultResolver, IValuesResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                KBModel kbModel = ResolverHelper.GetModel(properties);
                PatternInstanceElement el = ResolversBasicFunctions.GetPatternInstanceElementFromProperties(properties);
                value = null;

                // Takes the first candidate whose attributeReference equals (by ==) the element's
                // basedOnReference.
                PatternInstanceElement attribute = GetAssociatedColumnCandidates(el).FirstOrDefault(att =>
                        att.Attributes.GetPropertyValue<KBObjectReference>("attributeReference") ==
                        el.Attributes.GetPropertyValue<KBObjectReference>("basedOnReference"));

                // With no match the value is the empty string, the same "no column" entry that
                // GetColumnNames yields first. A match whose reference is null leaves value null,
                // so the method returns false.
                value = attribute == null
                    ? string.Empty
                    : attribute.Attributes.GetPropertyValue<KBObjectReference>("attributeReference")
                        ?.GetName(kbModel);

                return value != null;
            }

            public string[] GetDependencies()
            {
                // The default is recomputed when basedOn changes.
                return new[] { "basedOn" };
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
                KBModel kbModel = ResolverHelper.GetModel(el.Instance.Model);

                // The empty string always comes first, so "no column" is selectable; for
                // candidates A and B the sequence is "", A, B.
                yield return string.Empty;
                foreach (PatternInstanceElement att in GetAssociatedColumnCandidates(el))
                {
                    yield return att.Attributes.GetPropertyValue<KBObjectReference>("attributeReference").GetName(kbModel);
                }
            }

            /// <summary>
            /// Candidates are attribute children of the enclosing Filter's parent. The result is
            /// empty when that parent has no attributes element.
            /// </summary>
            private static IEnumerable<PatternInstanceElement> GetAssociatedColumnCandidates(object el)
            {
                PatternInstanceElement filterElement = ((PatternInstanceElement)el).Parent;
                while (filterElement.Type != "Filter")
                {
                    filterElement = filterElement.Parent;
                }

                PatternInstanceElement attributes = filterElement.Parent.SelectSingleElement("./attributes");
                if (attributes != null)
                {
                    // A missing useInWorkWith property counts as true, so only visible attributes
                    // not explicitly excluded from WorkWith remain.
                    return attributes.SelectElements("./attribute").Where(att => att.Attributes.GetPropertyValue<bool>("visible") &&
                                                                                 (att.Attributes.GetProperty("useInWorkWith") == null || att.Attributes.GetPropertyValue<bool>("useInWorkWith")));
                }

                return Enumerable.Empty<PatternInstanceElement>();
            }

            public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
            {
                // Each column name is passed as both constructor arguments, so the stored value
                // and its name are the same string.
                return from s in GetColumnNames(properties) select new ValuesItem(s, s);
            }
        }
    }
}
