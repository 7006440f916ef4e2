/*
 * Defines a string property that names the column associated with a filter attribute, shared
 * through one static instance. Its visibility resolver shows it only when the enclosing filter's
 * parent has an "Attributes" child and displayIn is Attributes. Its default-and-values resolver
 * climbs to the same filter and collects the visible attribute elements beside it. It offers their
 * names after an empty choice, and defaults to the one matching basedOn.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using System.Linq;
using LanviRa.Utils;
using System.Collections.Generic;

namespace GarmeLin.SELDAZO.Common.PropertiesDefinition
{
	public class FilterAttributeAssociatedColumnProperty : Property<string>
	{
		public static FilterAttributeAssociatedColumnProperty Instance { get; } = new FilterAttributeAssociatedColumnProperty();
		public static PropDefinition PropertyDefinition => Instance.Definition;

		private class LocalVisibleResolver : IVisibleResolver
		{
			public string[] GetDependencies() => new string[] { "displayIn" };

			public bool IsVisible(IPropertyBag properties)
			{
				// Starts at the element's parent and climbs until a "Filter" ancestor is found, so
				// the element is expected to sit below a filter.
				PatternInstanceElement patternReducedAttribute = ResolversHelper.GetPatternElement(properties).Parent;
				while (patternReducedAttribute.Type != "Filter")
					patternReducedAttribute = patternReducedAttribute.Parent;
				if (patternReducedAttribute.Type == "Filter" && patternReducedAttribute.Parent.Children.Any(c => c.Type == "Attributes"))
					return properties.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Attributes;
				return false;
			}
		}
		public class LocalDefaultAndValuesResolver : IDefaultResolver, IValuesResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = null;
				var model = ResolverHelper.GetModel(properties);
				var el = ResolversBasicFunctions.GetPatternInstanceElementFromProperties(properties);
				// The default is the candidate whose attributeReference equals this element's
				// basedOnReference.
				var column = GetAssociatedColumnCandidates(el).FirstOrDefault(att => att.Attributes.GetPropertyValue<KBObjectReference>("attributeReference") == el.Attributes.GetPropertyValue<KBObjectReference>("basedOnReference"));
				// With no match the default is the empty string, which is also the first listed
				// value. It returns false only if a matched reference yields a null name.
				value = column == null ? string.Empty : column.Attributes.GetPropertyValue<KBObjectReference>("attributeReference")?.GetName(model);
				return value != null;
			}

			public string[] GetDependencies() => new string[] { "basedOn" };

			public string GetNameFromValue(object value) => value as string;
			public object GetValueFromName(string name) => name;

			public bool GetNonExclusiveValuesSupported() => false;

			public static IEnumerable<string> GetColumnNames(IPropertyBag properties) => GetColumnNames(ResolversBasicFunctions.GetPatternInstanceElementFromProperties(properties));

			public static IEnumerable<string> GetColumnNames(PatternInstanceElement el)
			{
				var model = ResolverHelper.GetModel(el.Instance.Model);
				// The empty entry comes before every candidate name, so "no column" is always
				// selectable.
				yield return string.Empty;
				foreach (var att in GetAssociatedColumnCandidates(el))
					yield return att.Attributes.GetPropertyValue<KBObjectReference>("attributeReference").GetName(model);
			}

			private static IEnumerable<PatternInstanceElement> GetAssociatedColumnCandidates(PatternInstanceElement el)
			{
				var att = el.Parent;
				while (att.Type != "Filter")
					att = att.Parent;
				var attributes = att.Parent.SelectSingleElement("./attributes");
				// An attribute qualifies when visible is true and useInWorkWith is either
				// undefined or true. Without an attributes element there are no candidates.
				if (attributes != null)
					return attributes.SelectElements("./attribute").Where(a => a.Attributes.GetPropertyValue<bool>("visible") && (a.Attributes.GetProperty("useInWorkWith") == null || a.Attributes.GetPropertyValue<bool>("useInWorkWith")));
				return Enumerable.Empty<PatternInstanceElement>();
			}

			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties) => GetColumnNames(properties).Select(e => new ValuesItem(e, e));

		}
	}
}
