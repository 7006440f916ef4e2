/*
 * Defines the "rangeSelectorControl" property as one shared instance. Its default follows
 * "displayIn", and its visibility follows the filter type and range type. It is shown only for
 * single date or single numeric ranges. For example, filterType "NumericRange" with
 * numericRangeType "Single" is visible, while "DateRange" with any dateRangeType other than
 * "Single" is hidden.
 */
using Artech.Common.Properties;
using GarmeLin.SELDAZO.Common.Helpers;
using LanviRa.Utils;
using System;

namespace GarmeLin.SELDAZO.Common.PropertiesDefinition
{
	public class FilterAttributeRangeSelectorControlProperty : Property<Jalnora.SELDAZO.Common.RangeSelectorControl_Enum>
	{
		private static FilterAttributeRangeSelectorControlProperty instance;

		static FilterAttributeRangeSelectorControlProperty()
		{
			FilterAttributeRangeSelectorControlProperty.instance = new FilterAttributeRangeSelectorControlProperty();
		}

		private FilterAttributeRangeSelectorControlProperty() : base("rangeSelectorControl")
		{
			Category = "item\\Date/Numeric Range Filter";
			DefaultResolver = new LocalDefaultResolver();
			VisibleResolver = new LocalVisibleResolver();
		}

		public static FilterAttributeRangeSelectorControlProperty Instance
		{
			get
			{
				return FilterAttributeRangeSelectorControlProperty.instance;
			}
		}

		public static Artech.Common.Properties.PropDefinition PropertyDefinition
		{
			get
			{
				return FilterAttributeRangeSelectorControlProperty.Instance.Definition;
			}
		}

		private class LocalDefaultResolver : IDefaultResolver, IResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// SearcherGrid yields Ascending; every other display choice, Both included, yields
				// None.
				if (properties.GetPropertyValue<Jalnora.SELDAZO.Common.FilterDisplayIn_Enum>("displayIn") == Jalnora.SELDAZO.Common.FilterDisplayIn_Enum.SearcherGrid)
				{
					value = Jalnora.SELDAZO.Common.RangeSelectorControl_Enum.Ascending;
				}
				else
				{
					value = Jalnora.SELDAZO.Common.RangeSelectorControl_Enum.None;
				}
				return true;
			}

			public string[] GetDependencies()
			{
				// Names "displayIn", the only property the default reads.
				return new string[]
				{
					"displayIn"
				};
			}
		}

		private class LocalVisibleResolver : IVisibleResolver, IResolver
		{
			public string[] GetDependencies()
			{
				// Lists exactly the three properties IsVisible reads, so a change to any of them
				// can alter visibility.
				return new string[]
				{
					"filterType",
					"dateRangeType",
					"numericRangeType"
				};
			}

			public bool IsVisible(Artech.Common.Properties.IPropertyBag properties)
			{
				// The range types are read as strings, so they are compared with the enum member's
				// name taken from ToString.
				return (properties.GetPropertyValue<string>("filterType") == "DateRange" && properties.GetPropertyValue<string>("dateRangeType") == Jalnora.SELDAZO.Common.DateRangeType_Enum.Single.ToString()) || (properties.GetPropertyValue<string>("filterType") == "NumericRange" && properties.GetPropertyValue<string>("numericRangeType") == Jalnora.SELDAZO.Common.NumericRangeType_Enum.Single.ToString());
			}
		}
	}
}
