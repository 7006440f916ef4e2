/*
 * Creates the one shared filter-changed data variable property from three fixed strings and keeps
 * it in the inherited Instance.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class FilterChangedDataVariableProperty : VariableNamePropertyBase
	{
		FilterChangedDataVariableProperty()
			: base("FilterChangedData", "Filter changed data", "FilterChangedData")
		{
		}

		static FilterChangedDataVariableProperty()
		{
			Instance = new FilterChangedDataVariableProperty();
		}
	}
}
