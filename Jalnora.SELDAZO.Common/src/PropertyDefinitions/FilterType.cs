/*
 * Declares the FilterType property. A concrete subclass passes "filterType" to its base
 * constructor and keeps its single instance in Instance.
 */
using Artech.Architecture.Common.Properties;
using LanviRa.Utils;


namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public partial class FilterTypePropertyBase : Property<FilterType>
	{
	}

	public class FilterTypeProperty : FilterTypePropertyBase
	{
		protected FilterTypeProperty() : base("filterType") { }
		static FilterTypeProperty()
		{
			Instance = new FilterTypeProperty();
		}
	}
}
