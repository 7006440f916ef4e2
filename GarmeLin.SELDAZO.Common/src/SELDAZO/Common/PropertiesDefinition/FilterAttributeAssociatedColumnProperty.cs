/*
 * Defines the "associatedColumn" string property for a filter element inside a pattern instance,
 * reached through one shared instance. Its choices are the visible attribute columns listed under
 * the parent of the nearest enclosing Filter element, headed by a blank entry. The default is the
 * column whose attribute reference matches the element's basedOnReference. The property is shown
 * only when the filter's parent has an Attributes child and displayIn is Txbfromattribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Resolvers;
using LanviRa.Utils;

namespace GarmeLin.SELDAZO.Common.PropertiesDefinition
{
	public class FilterAttributeAssociatedColumnProperty : Property<string>
	{ 
		/// <summary>
		/// Built once when the type loads; the private constructor leaves Instance as the way
		/// callers reach it.
		/// </summary>
		private static readonly FilterAttributeAssociatedColumnProperty instance = new FilterAttributeAssociatedColumnProperty();

		private FilterAttributeAssociatedColumnProperty() : base("associatedColumn")
		{
			VisibleResolver = new LocalVisibleResolver();
			// One resolver class serves both the default and the list of values, so the default is
			// taken from the same candidate columns the list offers.
			DefaultResolver = new LocalDefaultAndValuesResolver();
			ValuesResolver = new LocalDefaultAndValuesResolver();
		}

		public static FilterAttributeAssociatedColumnProperty Instance
		{
			get
			{
				return instance;
			}
		}

		public static PropDefinition PropertyDefinition
		{
			get
			{
				Property<string> prop = FilterAttributeAssociatedColumnProperty.Instance;
				return prop.Definition;
			}
		}

		private class LocalVisibleResolver : IVisibleResolver
		{
			public string[] GetDependencies()
			{
				// Lists displayIn so that visibility is worked out again when displayIn changes.
				return new string[1]
				{
				"displayIn"
				};
			}

			public bool IsVisible(IPropertyBag properties)
			{
				PatternInstanceElement currElem = ResolversHelper.GetPatternElement(properties).Parent;
				// Climbs from the element's parent to the nearest ancestor whose Type is Filter,
				// then inspects that ancestor's parent.
				while (currElem.Type != "Filter")
				{
					currElem = currElem.Parent;
				}
				if (currElem.Parent.Children.Any((PatternInstanceElement c) => c.Type == "Attributes"))
				{
					return properties.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Txbfromattribute;
				}
				return false;
			}
		}

		public class LocalDefaultAndValuesResolver : IDefaultResolver, IResolver, IValuesResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				KBModel model = properties.GetModel();
				PatternInstanceElement el = ResolversHelper.GetPatternElement(properties);
				// Takes the first candidate whose attributeReference equals this element's
				// basedOnReference; basedOn is listed in GetDependencies so the default follows
				// it.
				PatternInstanceElement selectedAttribute = GetAssociatedColumnCandidates(el).FirstOrDefault((PatternInstanceElement att) => att.Attributes.GetPropertyValue<KBObjectReference>("attributeReference") == el.Attributes.GetPropertyValue<KBObjectReference>("basedOnReference"));
				if (selectedAttribute == null)
				{
					// No match yields an empty string, the same blank entry GetColumnNames puts
					// first, and it still counts as a resolved default.
					value = string.Empty;
				}
				else
				{
					KBObjectReference refe = selectedAttribute.Attributes.GetPropertyValue<KBObjectReference>("attributeReference");
					if (refe == null)
					{
						value = null;
					}
					else
					{
						value = refe.GetName(model);
					}
				}
				// False only when the matched candidate has no attributeReference.
				return value != null;
			}

			public string[] GetDependencies()
			{
				return new string[1]
				{
				"basedOn"
				};
			}

			public string GetNameFromValue(object value)
			{
				// Values that are not strings have no name and map to null.
				if (!(value is string))
				{
					return null;
				}
				return (string)value;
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
				return GetColumnNames(ResolversHelper.GetPatternElement(properties));
			}

			public static IEnumerable<string> GetColumnNames(PatternInstanceElement el)
			{
				KBModel model = el.Instance.Model.GetModel();
				// The blank option is yielded before any column names.
				yield return string.Empty;
				foreach (PatternInstanceElement att in GetAssociatedColumnCandidates(el))
				{
					yield return att.Attributes.GetPropertyValue<KBObjectReference>("attributeReference").GetName(model);
				}
			}

			/// <summary>
			/// Candidates are the attribute elements under the attributes node of the Filter
			/// ancestor's parent that are visible and either lack a useInWorkWith property or have
			/// it set to true. With no attributes node the result is empty.
			/// </summary>
			private static IEnumerable<PatternInstanceElement> GetAssociatedColumnCandidates(object el)
			{
				PatternInstanceElement f = ((PatternInstanceElement)el).Parent;
				while (f.Type != "Filter")
				{
					f = f.Parent;
				}
				PatternInstanceElement attSet = f.Parent.SelectSingleElement("./attributes");
				if (attSet != null)
				{
					return from att in attSet.SelectElements("./attribute")
						   where att.Attributes.GetPropertyValue<bool>("visible") && (att.Attributes.GetProperty("useInWorkWith") == null || att.Attributes.GetPropertyValue<bool>("useInWorkWith"))
						   select att;
				}
				return Enumerable.Empty<PatternInstanceElement>();
			}

			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				// Each column name serves as both the stored value and the displayed text.
				return from s in GetColumnNames(properties)
					   select new ValuesItem(s, s);
			}
		}
	}
}
