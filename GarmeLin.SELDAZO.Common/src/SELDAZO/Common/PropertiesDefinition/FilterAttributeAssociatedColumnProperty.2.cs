/*
 * Defines a string property naming the table column that a filter is tied to, chosen from the
 * visible attribute columns next to the filter. Both nested resolvers climb from the element's
 * parent to the nearest ancestor of type Filter and then read that ancestor's parent, so such an
 * ancestor must exist. The visible resolver shows the property only when that parent has an
 * Attributes child and displayIn is ColumnField. The other resolver builds the candidate columns
 * from the attributes node, lists them after an empty entry, and defaults to the column whose
 * attribute equals the filter's basedOn reference, else to the empty string.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects.Properties;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.Common;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.ObjectPropUpdater;
using GarmeLin.SELDAZO.Common.Resolvers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarmeLin.SELDAZO.Common.PropertiesDefinition
{
	public class FilterAttributeAssociatedColumnProperty : LanviRa.Utils.Property<string>
	{
		/// <summary>
		/// Single shared instance; PropertyDefinition exposes its definition.
		/// </summary>
		public static FilterAttributeAssociatedColumnProperty Instance { get; } = new FilterAttributeAssociatedColumnProperty();

		public static PropDefinition PropertyDefinition => Instance.Definition;

		private class LocalVisibleResolver : IVisibleResolver
		{
			/// <summary>
			/// Visibility is evaluated again when displayIn changes.
			/// </summary>
			public string[] GetDependencies() => new[] { "displayIn" };

			public bool IsVisible(IPropertyBag properties)
			{
				PatternInstanceElement el = ((PatternInstanceElement)ResolversHelper.GetPatternElement(properties)).Parent;
				while (el.Type != "Filter")
					el = el.Parent;
				// With no Attributes sibling there are no columns to choose, so the property stays
				// hidden whatever displayIn holds.
				if (el.Parent.Children.Any(c => c.Type == "Attributes"))
					return properties.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.ColumnField;
				return false;
			}
		}
		public class LocalDefaultAndValuesResolver : IDefaultResolver, IValuesResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				var el = (PatternInstanceElement)ResolversBasicFunctions.GetPatternInstanceElementFromProperties(properties);
				KBModel model = ResolverHelper.GetModel(properties);
				// Compares each candidate's attributeReference with the element's basedOnReference
				// using ==; for example, a filter based on attribute X defaults to the column
				// whose attributeReference is also X.
				PatternInstanceElement associatedColumn = GetAssociatedColumnCandidates(el).FirstOrDefault((att) => att.Attributes.GetPropertyValue<KBObjectReference>("attributeReference") == el.Attributes.GetPropertyValue<KBObjectReference>("basedOnReference"));
				value = associatedColumn == null ? string.Empty : associatedColumn.Attributes.GetPropertyValue<KBObjectReference>("attributeReference")?.GetName(model);
				return value != null;
			}
			/// <summary>
			/// The default is recomputed when basedOn changes.
			/// </summary>
			public string[] GetDependencies() => new[] { "basedOn" };
			public string GetNameFromValue(object value) => value as string;
			/// <summary>
			/// Value and name are the same column-name string in both directions.
			/// </summary>
			public object GetValueFromName(string name) => name;
			public bool GetNonExclusiveValuesSupported() => false;
			public static IEnumerable<string> GetColumnNames(IPropertyBag properties) => GetColumnNames(ResolversBasicFunctions.GetPatternInstanceElementFromProperties(properties));
			public static IEnumerable<string> GetColumnNames(PatternInstanceElement el)
			{
				KBModel model = ResolverHelper.GetModel((IPropertyBag)el.Instance.Model);
				// The empty entry lets the property hold no column, which is also the default when
				// no candidate matches.
				yield return string.Empty;
				foreach (PatternInstanceElement element in GetAssociatedColumnCandidates(el))
				{
					yield return element.Attributes.GetPropertyValue<KBObjectReference>("attributeReference").GetName(model);
				}
			}
			private static IEnumerable<PatternInstanceElement> GetAssociatedColumnCandidates(object el)
			{
				PatternInstanceElement aux = ((PatternInstanceElement)el).Parent;
				while (aux.Type != "Filter")
					aux = aux.Parent;
				PatternInstanceElement attributes = aux.Parent.SelectSingleElement("./attributes");
				// Keeps attributes that are visible and whose useInWorkWith is either absent or
				// true; with no attributes node the result is empty.
				return attributes != null ? attributes.SelectElements("./attribute").Where(att => att.Attributes.GetPropertyValue<bool>("visible") && (att.Attributes.GetProperty("useInWorkWith") == null || att.Attributes.GetPropertyValue<bool>("useInWorkWith"))) : (IEnumerable<PatternInstanceElement>)Enumerable.Empty<PatternInstanceElement>();
			}
			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				// Each column name is passed as both arguments of its ValuesItem.
				foreach (string s in GetColumnNames(properties))
					yield return new ValuesItem(s, s);
			}
		}
	}
}
