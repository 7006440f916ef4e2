/*
 * Defines a string property naming which visible attribute column of a pattern instance a filter
 * is associated with. The visibility resolver climbs from the property's element to the nearest
 * "Filter" ancestor and shows the property only when that filter's parent has an "Attributes"
 * child and the filter is displayed in the grid. The default-and-values resolver gathers candidate
 * columns from the attributes element beside the filter, offers their names after a blank entry,
 * and defaults to the column whose attribute reference matches the filter's based-on reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using GarmeLin.K2B.Common.Helpers;
using GarmeLin.K2B.Common.Resolvers;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Resolvers;
using Artech.Packages.Patterns;
using LanviRa.Utils;

namespace GarmeLin.K2B.Common.PropertiesDefinition
{
	public class FilterAttributeAssociatedColumnProperty : Property<string>
	{
		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance.</value>
		public static FilterAttributeAssociatedColumnProperty Instance { get; } = new FilterAttributeAssociatedColumnProperty();

		public static PropDefinition PropertyDefinition
		{
			get { return Instance.Definition; }
		}

		#region Local Resolvers
		private class LocalVisibleResolver : IVisibleResolver
		{
			public string[] GetDependencies() { return new string[] { "displayIn" }; }

			public bool IsVisible(IPropertyBag properties)
			{
				PatternInstanceElement el = ResolversHelper.GetPatternElement(properties).Parent;
				// The loop follows Parent links until a "Filter" element is reached, so a Filter
				// ancestor must exist.
				while (el.Type != "Filter")
				{
					el = el.Parent;
				}

				// With no attributes child there are no columns to associate, so the property
				// stays hidden.
				if (!el.Parent.Children.Any(c => c.Type == "Attributes"))
				{
					return false;
				}

				return properties.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Grid;
			}
		}

		public class LocalDefaultAndValuesResolver : IDefaultResolver, IValuesResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = null;
				KBModel model = ResolverHelper.GetModel(properties);
				PatternInstanceElement el = ResolversBasicFunctions.GetPatternInstanceElementFromProperties(properties);

				// Takes the first candidate whose attributeReference equals this element's
				// basedOnReference; a filter based on attribute X defaults to the column showing
				// X.
				PatternInstanceElement column = GetAssociatedColumnCandidates(el).FirstOrDefault(att => att.Attributes.GetPropertyValue<KBObjectReference>("attributeReference") == el.Attributes.GetPropertyValue<KBObjectReference>("basedOnReference"));
				// With no match the default is an empty string, the same as the blank first choice
				// from GetColumnNames.
				value = column != null ? column.Attributes.GetPropertyValue<KBObjectReference>("attributeReference").GetName(model) : string.Empty;
				return value != null;
			}

			/// <summary>
			/// The default depends on basedOn, so it is recomputed when that property changes.
			/// </summary>
			public string[] GetDependencies() { return new string[] { "basedOn" }; }

			public string GetNameFromValue(object value)
			{
				return value as string;
			}

			public object GetValueFromName(string name)
			{
				return name;
			}

			public bool GetNonExclusiveValuesSupported() { return false; }

			public static IEnumerable<string> GetColumnNames(IPropertyBag properties)
			{
				return GetColumnNames(ResolversBasicFunctions.GetPatternInstanceElementFromProperties(properties));
			}

			public static IEnumerable<string> GetColumnNames(PatternInstanceElement el)
			{
				var model = ResolverHelper.GetModel(el.Instance.Model);
				// The blank name is yielded before any candidate.
				yield return string.Empty;
				foreach (var att in GetAssociatedColumnCandidates(el))
				{
					yield return (string)att.Attributes.GetPropertyValue<KBObjectReference>("attributeReference").GetName(model);
				}
			}

			private static IEnumerable<PatternInstanceElement> GetAssociatedColumnCandidates(object el)
			{
				var filterEl = ((PatternInstanceElement)el).Parent;
				while (filterEl.Type != "Filter")
				{
					filterEl = filterEl.Parent;
				}
				PatternInstanceElement attributes = filterEl.Parent.SelectSingleElement("./attributes");
				if (attributes != null)
				{
					// Candidates are visible attributes that either have no useInWorkWith property
					// or have it set to true.
					return attributes.SelectElements("./attribute").Where(att => att.Attributes.GetPropertyValue<bool>("visible") && (att.Attributes.GetProperty("useInWorkWith") == null || att.Attributes.GetPropertyValue<bool>("useInWorkWith")));
				}
				// Without an attributes element there are no candidates, so only the blank name is
				// offered.
				return Enumerable.Empty<PatternInstanceElement>();
			}

			/// <summary>
			/// Gets the values.
			/// </summary>
			/// <param name="properties">The properties.</param>
			/// <returns>IEnumerable&lt;ValuesItem&gt;.</returns>
			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				// Each column name serves as both the shown name and the stored value.
				return GetColumnNames(properties).Select(s => new ValuesItem(s, s));
			}
		}

		#endregion
	}
}
