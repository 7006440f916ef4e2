/*
 * A string-valued property, exposed through one static instance, that names which attribute column
 * a filter attribute is tied to. The visible resolver shows it only when displayIn is
 * WorkWithDevices and the filter's parent has an "Attributes" child. The default-and-values
 * resolver climbs from the element to the nearest "Filter" ancestor and reads that ancestor's
 * parent's attributes element. It offers the names of visible attributes not excluded by
 * useInWorkWith, after a leading empty choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Artech.Genexus.Common.Properties;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts.WorkWithDevices;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Properties;
using Artech.Packages.Patterns.Wizards;
using Artech.Common.Framework.Wizard;
using Artech.Genexus.Common.Framework.Wizard;
using Artech.Packages.Patterns.Wizards.Visualization;
using GarmeLin.K2B.Common.Helpers;
using GarmeLin.K2B.Common.Resolvers;
using LanviRa.Utils;
using Artech.Common.Properties.Definitions;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Architecture.UI.Framework.Helpers;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Collections.Generic;

namespace GarmeLin.K2B.Common.PropertiesDefinition
{
	public class FilterAttributeAssociatedColumnProperty : Property<string>
	{
		static FilterAttributeAssociatedColumnProperty()
		{
			// The static constructor creates the single instance, so Instance and
			// PropertyDefinition are set before either is read.
			Instance = new FilterAttributeAssociatedColumnProperty();
		}

		#region IProperty impl.

		public static FilterAttributeAssociatedColumnProperty Instance { get; private set; }

		public static PropDefinition PropertyDefinition
		{
			get { return Instance.Definition; }
		}

		class LocalVisibleResolver : IVisibleResolver
		{
			#region IResolver Members

			public string[] GetDependencies()
			{
				return new string[] { "displayIn" };
			}

			#endregion

			public bool IsVisible(IPropertyBag properties)
			{
				PatternInstanceElement el = properties.GetPatternElement().Parent;

				// The climb expects a "Filter" ancestor; if there is none, el becomes null and the
				// loop throws.
				while (el.Type != "Filter")
				{
					el = el.Parent;
				}

				// "displayIn" is listed in GetDependencies, so visibility is checked again
				// whenever that value changes.
				return el.Parent.Children.Any(c => c.Type == "Attributes") && properties.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.WorkWithDevices;
			}
		}

		public class LocalDefaultAndValuesResolver : IDefaultResolver, IValuesResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				KBModel model = properties.GetModel();

				//default should be the first attribute/columnreference that matches the attribute's basedOn member type
				PatternInstanceElement el = properties.GetPatternInstanceElementFromProperties();

				// The default is the first candidate whose attributeReference equals this
				// element's basedOnReference, so a filter based on an attribute picks the matching
				// visible column.
				PatternInstanceElement column = GetAssociatedColumnCandidates(el).FirstOrDefault(
					delegate(PatternInstanceElement att)
					{
						return att.Attributes.GetPropertyValue<KBObjectReference>("attributeReference")
						== el.Attributes.GetPropertyValue<KBObjectReference>("basedOnReference");
					});


				// With no match the default is an empty string, the same as the empty entry that
				// GetColumnNames lists first.
				value = column != null
						? column.Attributes.GetPropertyValue<KBObjectReference>("attributeReference").GetName(model)
						: string.Empty;

				return value != null;
			}

			public string[] GetDependencies()
			{
				// The default is resolved again when basedOn changes, because the match depends on
				// basedOnReference.
				return new string[] { "basedOn" };
			}

			/// <summary>
			/// Names and values are the same column-name strings, so both conversions pass the text
			/// through.
			/// </summary>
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
				// Only one column can be chosen at a time.
				return false;
			}

			public static IEnumerable<string> GetColumnNames(IPropertyBag properties)
			{
				return GetColumnNames(properties.GetPatternInstanceElementFromProperties());
			}

			public static IEnumerable<string> GetColumnNames(PatternInstanceElement el)
			{
				KBModel model = el.Instance.Model.GetModel();

				// The leading empty entry lets the user choose no associated column.
				yield return string.Empty;

				foreach (PatternInstanceElement att in GetAssociatedColumnCandidates(el))
				{
					yield return att.Attributes.GetPropertyValue<KBObjectReference>("attributeReference").GetName(model);
				}
			}

			private static IEnumerable<PatternInstanceElement> GetAssociatedColumnCandidates(object el)
			{
				PatternInstanceElement attribute = ((PatternInstanceElement)el).Parent;

				while (attribute.Type != "Filter")
				{
					attribute = attribute.Parent;
				}

				PatternInstanceElement attributes = attribute.Parent.SelectSingleElement("./attributes");

				if (attributes != null)
				{
					return attributes.SelectElements("./attribute").Where(delegate(PatternInstanceElement att)
					{
						// A missing useInWorkWith property counts as true, so a visible attribute
						// without it is still offered.
						return att.Attributes.GetPropertyValue<bool>("visible") && (att.Attributes.GetProperty("useInWorkWith") == null || att.Attributes.GetPropertyValue<bool>("useInWorkWith"));
					});
				}

				return Enumerable.Empty<PatternInstanceElement>();
			}

			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				// Each item uses the column name as both its value and its shown text.
				return GetColumnNames(properties).Select(s => new ValuesItem(s, s));
			}
		}
		#endregion IProperty impl.
	}
}
