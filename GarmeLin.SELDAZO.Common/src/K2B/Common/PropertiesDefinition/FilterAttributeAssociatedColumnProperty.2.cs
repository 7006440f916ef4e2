/*
 * Offers, for a filter element, a string property whose values are the names of the visible
 * attributes listed beside the enclosing filter. Candidates are found by walking up from the
 * element to its "Filter" ancestor and reading the "attributes" child of that ancestor's parent.
 * The values resolver lists those names after a leading empty entry. The default picks the
 * candidate whose attributeReference equals the element's basedOnReference. The visibility
 * resolver hides the property unless candidates can exist and displayIn is OnlyFilterArea. A
 * single instance, created in the static constructor, exposes the definition.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Services;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common.Helpers;
using GarmeLin.K2B.Common.Resolvers;
using LanviRa.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GarmeLin.K2B.Common.PropertiesDefinition
{
	public class FilterAttributeAssociatedColumnProperty : Property<string>
	{
		#region "Types"

		private class LocalVisibleResolver : IVisibleResolver
		{
			public string[] GetDependencies()
			{
				// Visibility is re-evaluated when displayIn changes, the only other property
				// IsVisible reads.
				return new[] { "displayIn" };
			}

			public bool IsVisible(IPropertyBag properties)
			{
				// The walk starts at the parent and requires a "Filter" ancestor; without one,
				// Parent eventually becomes null and dereferencing it throws.
				PatternInstanceElement currentElement = ((PatternInstanceElement)ResolversHelper.GetPatternElement(properties)).Parent;
				while (currentElement.Type != "Filter")
				{
					currentElement = currentElement.Parent;
				}

				// Without an Attributes child under the filter's parent, there is nothing to
				// associate, so the property stays hidden whatever displayIn says.
				if (currentElement.Parent.Children.Any(c => c.Type == "Attributes"))
				{
					return properties.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.OnlyFilterArea;
				}

				return false;
			}
		}

		public class LocalDefaultAndValuesResolver : IDefaultResolver, IValuesResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				KBModel model = ResolverHelper.GetModel(properties);
				PatternInstanceElement patternElement = (PatternInstanceElement)ResolversBasicFunctions.GetPatternInstanceElementFromProperties(properties);

				PatternInstanceElement attribute = GetAssociatedColumnCandidates(patternElement).FirstOrDefault(att => att.Attributes.GetPropertyValue<KBObjectReference>("attributeReference") == patternElement.Attributes.GetPropertyValue<KBObjectReference>("basedOnReference"));

				// With no matching candidate, the default is an empty string, which equals the
				// first entry of GetColumnNames. A match whose reference is null makes value null,
				// so false is returned and no default applies.
				value = attribute == null ? string.Empty : attribute.Attributes.GetPropertyValue<KBObjectReference>("attributeReference")?.GetName(model);

				return value != null;
			}

			public string[] GetDependencies()
			{
				// The default is recomputed whenever basedOn changes, since it is derived from
				// basedOnReference.
				return new string[] { "basedOn" };
			}

			public string GetNameFromValue(object value)
			{
				// Names and values are the same attribute-name strings, so converting either way
				// is the identity.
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

			/// <summary>
			/// Get the attributes names of the based on object.
			/// </summary>
			/// <param name="properties">The element properties</param>
			/// <returns></returns>
			public static IEnumerable<string> GetColumnNames(IPropertyBag properties)
			{
				return GetColumnNames(ResolversBasicFunctions.GetPatternInstanceElementFromProperties(properties));
			}

			public static IEnumerable<string> GetColumnNames(PatternInstanceElement el)
			{
				KBModel model = ResolverHelper.GetModel(el.Instance.Model);

				// The leading empty entry lets the user choose no associated column.
				yield return string.Empty;
				foreach (PatternInstanceElement att in GetAssociatedColumnCandidates(el))
				{
					yield return att.Attributes.GetPropertyValue<KBObjectReference>("attributeReference").GetName(model);
				}
			}

			/// <summary>
			/// Gets all attributes candidates to the filter. We get only the attributes that are in the "based on" table that are flaged as "visible" + "use in work with".
			/// </summary>
			/// <param name="el"></param>
			/// <returns></returns>
			private static IEnumerable<PatternInstanceElement> GetAssociatedColumnCandidates(object el)
			{
				//Get the "filter" element
				PatternInstanceElement currentElement = ((PatternInstanceElement)el).Parent;
				while (currentElement.Type != "Filter")
				{
					currentElement = currentElement.Parent;
				}

				//Get the list of candidates (the attributes list in the "Based on" table)
				PatternInstanceElement attributes = currentElement.Parent.SelectSingleElement("./attributes");
				// Attributes must be visible. Those without a useInWorkWith property count as
				// usable. With no attributes element, the result is empty, so GetColumnNames
				// yields only the empty entry.
				return attributes != null ? attributes.SelectElements("./attribute").Where(att => att.Attributes.GetPropertyValue<bool>("visible") && ( att.Attributes.GetProperty("useInWorkWith") == null || att.Attributes.GetPropertyValue<bool>("useInWorkWith"))) : Enumerable.Empty<PatternInstanceElement>();
			}

			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				return GetColumnNames(properties).Select(s => new ValuesItem(s, s));
			}
		}
		#endregion

		#region "Singleton Pattern"

		protected static FilterAttributeAssociatedColumnProperty _instance = null;

		public static FilterAttributeAssociatedColumnProperty Instance
		{
			get
			{
				return _instance;
			}
		}

		/// <summary>
		/// Runs once, before Instance or PropertyDefinition is first read, so both always see the
		/// same object.
		/// </summary>
		static FilterAttributeAssociatedColumnProperty()
		{
			_instance = new FilterAttributeAssociatedColumnProperty();
		}

		#endregion

		#region "Properties"

		public static PropDefinition PropertyDefinition
		{
			get { return Instance.Definition; }
		}
		#endregion
	}
}
