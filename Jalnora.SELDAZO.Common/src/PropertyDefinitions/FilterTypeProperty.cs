/*
 * Enum property for a filter type whose selectable values come from FilterTypeConstants;
 * FilterTypeProperty is the singleton stored as filterType.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public class FilterTypePropertyBase : Property<FilterType>
	{
		protected FilterTypePropertyBase(string name)
			: base(name, "Filter type")
		{
			ValuesType = typeof(FilterTypeConstants);
		}
	}
	public class FilterTypeProperty : FilterTypePropertyBase
	{
		public static readonly FilterTypeProperty Instance = new FilterTypeProperty();
		protected FilterTypeProperty() : base("filterType") { }
	}
}
