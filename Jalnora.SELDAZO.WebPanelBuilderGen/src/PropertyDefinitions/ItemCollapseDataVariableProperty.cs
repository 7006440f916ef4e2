/*
 * Creates the one shared item-collapse data variable property from three fixed strings and stores
 * it in Instance.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class ItemCollapseDataVariableProperty : VariableNamePropertyBase
	{
		ItemCollapseDataVariableProperty()
			: base("ItemCollapseData", "Item collapse data", "ItemCollapseData")
		{
		}

		static ItemCollapseDataVariableProperty()
		{
			Instance = new ItemCollapseDataVariableProperty();
		}
	}
}
