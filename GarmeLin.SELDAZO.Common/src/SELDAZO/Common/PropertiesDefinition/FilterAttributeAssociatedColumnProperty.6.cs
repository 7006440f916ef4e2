/*
 * Supplies a string property that names one attribute column of the element holding the enclosing
 * filter. A shared singleton carries a resolver that lists the allowed names and can work out a
 * default. Both start from the element's nearest "Filter" ancestor and read the visible attributes
 * of that ancestor's parent. Choices are an empty entry followed by each candidate's attribute
 * name. The default is the candidate based on the same attribute as the element, or an empty
 * string.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Resolvers;
using LanviRa.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace GarmeLin.SELDAZO.Common.PropertiesDefinition
{
    public class FilterAttributeAssociatedColumnProperty : Property<string>
    {
        public static FilterAttributeAssociatedColumnProperty Instance { [MethodImpl(MethodImplOptions.NoInlining)] get; } = new FilterAttributeAssociatedColumnProperty();
        public static PropDefinition PropertyDefinition { [MethodImpl(MethodImplOptions.NoInlining)] get => Instance.Definition; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static FilterAttributeAssociatedColumnProperty()
        {
            // Static field initializers run before this body, so Instance already exists when its
            // resolver is set.
            Instance.ValuesResolver = new LocalDefaultAndValuesResolver();
        }

        private class LocalVisibleResolver : IVisibleResolver
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string[] GetDependencies()
            {
                return new string[] { "displayIn" };
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool IsVisible(IPropertyBag properties)
            {
                PatternInstanceElement el = ((PatternInstanceElement)properties.GetPatternElement()).Parent;

                while (el.Type != "Filter")
                    el = el.Parent;

                return (
                        el.Parent.Children.Any(c => c.Type == "Attributes") &&
                        properties.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.DatatableInCriteriaGroup
                       );
            }
        }
        public class LocalDefaultAndValuesResolver : IValuesResolver, IDefaultResolver
        {

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                PatternInstanceElement el = (PatternInstanceElement)properties.GetPatternInstanceElementFromProperties();
                var model = properties.GetModel();
                // Takes the first candidate whose attributeReference equals this element's
                // basedOnReference. For example, a filter based on CustomerId defaults to the
                // column whose attribute is CustomerId.
                var att = GetAssociatedColumnCandidates(el).FirstOrDefault(candidate => ((PropertiesObject)candidate.Attributes).GetPropertyValue<KBObjectReference>("attributeReference") == ((PropertiesObject)el.Attributes).GetPropertyValue<KBObjectReference>("basedOnReference"));
                if (att != null)
                {
                    value = ((PropertiesObject)att.Attributes).GetPropertyValue<KBObjectReference>("attributeReference").GetName(model);
                }
                else
                {
                    // With no matching column the default is the empty entry, which GetColumnNames
                    // always offers first.
                    value = string.Empty;
                }
                // Both branches assign a value, so this reports a default whenever GetName yields
                // a name, including the empty-string case.
                return (value != null);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public string[] GetDependencies()
            {
                // Declares basedOn as the property the default is derived from.
                return new string[] { "basedOn" };
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetNameFromValue(object value)
            {
                // Names and values are the same strings, so conversion in either direction is an
                // identity.
                return value as string;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public object GetValueFromName(string name)
            {
                return name;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool GetNonExclusiveValuesSupported()
            {
                // Only one column may be chosen.
                return false;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static IEnumerable<string> GetColumnNames(IPropertyBag properties)
            {
                return GetColumnNames(properties.GetPatternInstanceElementFromProperties());
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static IEnumerable<string> GetColumnNames(PatternInstanceElement el)
            {
                KBModel model = ResolverHelper.GetModel(el.Instance.Model);
                // The leading empty entry stands for "no associated column" and is listed even
                // when there are no candidates.
                yield return string.Empty;
                foreach (var att in GetAssociatedColumnCandidates(el))
                    yield return ((PropertiesObject)att.Attributes).GetPropertyValue<KBObjectReference>("attributeReference").GetName(model);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private static IEnumerable<PatternInstanceElement> GetAssociatedColumnCandidates(object el)
            {
                var el1 = ((PatternInstanceElement)el).Parent;
                // The walk starts at the parent, so the element itself is never taken as the
                // filter. An element with no "Filter" ancestor reaches a null parent here.
                while (el1.Type != "Filter")
                    el1 = el1.Parent;
                // The attributes node is a sibling of the filter, found under the filter's own
                // parent.
                PatternInstanceElement attributes = el1.Parent.SelectSingleElement("./attributes");
                // Keeps attributes that are visible. A missing useInWorkWith property counts as
                // true, so only an explicit false excludes an attribute. With no attributes node
                // the result is empty.
                return attributes != null ? attributes.SelectElements("./attribute").Where(att => ((PropertiesObject)att.Attributes).GetPropertyValue<bool>("visible") && (((PropertiesObject)att.Attributes).GetProperty("useInWorkWith") == null || ((PropertiesObject)att.Attributes).GetPropertyValue<bool>("useInWorkWith"))) : Enumerable.Empty<PatternInstanceElement>();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
            {
                // Each item uses the column name as both its value and its display text.
                return GetColumnNames(properties).Select(s => new ValuesItem(s, s));
            }
        }
    }
}
