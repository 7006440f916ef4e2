/*
 * Creates the one shared item-expand data variable property from three fixed strings and stores it
 * in Instance.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class ItemExpandDataVariableProperty : VariableNamePropertyBase
	{
		ItemExpandDataVariableProperty()
			: base("ItemExpandData", "Item expand data", "ItemExpandData")
		{
		}

		static ItemExpandDataVariableProperty()
		{
			Instance = new ItemExpandDataVariableProperty();
		}
	}
}
