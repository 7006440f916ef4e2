/*
 * Builds the single date range set provider property and feeds it a proxy that reads the date
 * range type and the filter type from a property bag, each as an enum value parsed from its stored
 * string.
 */
using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class DateRangeSetProviderProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.DateRangeSetProviderProperty
	{
		DateRangeSetProviderProperty() : base(FilterAttributeResolverProxy.Instance)
		{
		}

		/// <summary>
		/// Gets the one and only <see cref="DateRangeSetProviderProperty"/> instance.
		/// </summary>
		public new static DateRangeSetProviderProperty Instance { get; } = new DateRangeSetProviderProperty();
	}

	[ExcludeFromCodeCoverage]
	internal class FilterAttributeResolverProxy : Jalnora.SELDAZO.Common.PropertyDefinitions.IFilterAttributeResolverProxy
	{
		/// <summary>
		/// Gets the one and only <see cref="FilterAttributeResolverProxy"/> instance.
		/// </summary>
		public static readonly FilterAttributeResolverProxy Instance = new FilterAttributeResolverProxy();

		/// <summary>
		/// The private constructor keeps Instance the only object of this proxy.
		/// </summary>
		FilterAttributeResolverProxy()
		{
		}

		/// <summary>
		/// Property name keys used by the two parse methods below.
		/// </summary>
		public string   DateRangeTypePropertyName => "dateRangeType";
		public string   FilterTypePropertyName    => "filterType";

		public DateRangeType_Enum GetDateRangeType(IPropertyBag properties)
		{
			// Enum.Parse matches member names case-sensitively and also accepts numeric strings. A
			// null or unmatched stored value throws instead of returning a default.
			return (DateRangeType_Enum)System.Enum.Parse(typeof(DateRangeType_Enum), properties.GetPropertyValue<string>(DateRangeTypePropertyName));
		}

		public FilterType GetFilterType(IPropertyBag properties)
		{
			return (FilterType)System.Enum.Parse(typeof(FilterType), properties.GetPropertyValue<string>(FilterTypePropertyName));
		}
	}
}
