/*
 * Defines a string property that names the attribute column a filter element is associated with.
 * Both resolvers climb from the element to its nearest "Filter" ancestor and then look at the
 * attributes under that filter's parent. The property is shown only when that parent has an
 * "Attributes" child and displayIn is WorkWithDevice. Its default is the candidate whose
 * attributeReference matches the element's basedOnReference, and its choices are an empty entry
 * followed by the candidate column names.
 */
#region Imports

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common.Helpers;
using GarmeLin.K2B.Common.Resolvers;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

#endregion

namespace GarmeLin.K2B.Common.PropertiesDefinition
{
	public class FilterAttributeAssociatedColumnProperty : Property<string>
	{
		private FilterAttributeAssociatedColumnProperty()
		{
		}

		/// <summary>
		/// The constructor is private, so this is the single shared instance.
		/// </summary>
		public static FilterAttributeAssociatedColumnProperty Instance { [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]get; } = new FilterAttributeAssociatedColumnProperty();

		public static PropDefinition PropertyDefinition { [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]get { return Instance.Definition; } }

		private class LocalVisibleResolver : IVisibleResolver
		{
			public string[] GetDependencies()
			{
				// Visibility is re-evaluated whenever displayIn changes.
				return new[] { "displayIn" };
			}

			public bool IsVisible(IPropertyBag properties)
			{
				PatternInstanceElement patternElement = ResolversHelper.GetPatternElement(properties).Parent;
				// The element must sit under a Filter element; the loop stops at the first one
				// found.
				while (patternElement.Type != "Filter")
					patternElement = patternElement.Parent;

				if (!patternElement.Parent.Children.Any(c => c.Type == "Attributes"))
					return false;

				return properties.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") ==
					   FilterDisplayIn_Enum.WorkWithDevice;
			}
		}

		public class LocalDefaultAndValuesResolver : IDefaultResolver, IValuesResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				KBModel model = ResolverHelper.GetModel(properties);
				PatternInstanceElement el = properties.GetPatternInstanceElementFromProperties();
				PatternInstanceElement declaringAttElement = GetAssociatedColumnCandidates(el).FirstOrDefault(att => att.Attributes.GetPropertyValue<KBObjectReference>("attributeReference") == el.Attributes.GetPropertyValue<KBObjectReference>("basedOnReference"));
				// With no matching candidate the default is an empty string and the method returns
				// true. A match whose attributeReference is null gives null, so it returns false.
				value = declaringAttElement == null ? string.Empty : declaringAttElement.Attributes.GetPropertyValue<KBObjectReference>("attributeReference")?.GetName(model);
				return value != null;
			}

			public string[] GetDependencies()
			{
				// The default and the value list follow the basedOn property.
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
				return GetColumnNames(properties.GetPatternInstanceElementFromProperties());
			}

			public static IEnumerable<string> GetColumnNames(PatternInstanceElement el)
			{
				KBModel model = ResolverHelper.GetModel(el.Instance.Model);
				// The leading empty entry lets the user pick no associated column.
				yield return string.Empty;
				foreach (PatternInstanceElement att in GetAssociatedColumnCandidates(el))
				{
					string value = att.Attributes.GetPropertyValue<KBObjectReference>("attributeReference").GetName(model);
					yield return value;
				}
			}

			private static IEnumerable<PatternInstanceElement> GetAssociatedColumnCandidates(object el)
			{
				PatternInstanceElement declaringEl = ((PatternInstanceElement)el).Parent;
				while (declaringEl.Type != "Filter")
					declaringEl = declaringEl.Parent;

				var attributes = declaringEl.Parent.SelectSingleElement("./attributes");
				// An attribute qualifies when visible is true and useInWorkWith is either absent
				// or true. A missing attributes node gives an empty sequence.
				return attributes?.SelectElements("./attribute").Where(att => att.Attributes.GetPropertyValue<bool>("visible") && (att.Attributes.GetProperty("useInWorkWith") == null || att.Attributes.GetPropertyValue<bool>("useInWorkWith") == true)) ?? Enumerable.Empty<PatternInstanceElement>();
			}

			/// <summary>
			/// Each column name serves as both the stored value and the displayed text.
			/// </summary>
			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties) => GetColumnNames(properties).Select(s => new ValuesItem(s, s));
		}
	}
}
