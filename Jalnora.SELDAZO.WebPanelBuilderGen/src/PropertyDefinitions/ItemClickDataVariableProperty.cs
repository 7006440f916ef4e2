/*
 * Creates the one shared item-click data variable property from three fixed strings; the private
 * constructor allows no others.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class ItemClickDataVariableProperty : VariableNamePropertyBase
	{
		ItemClickDataVariableProperty()
			: base("ItemClickData", "Item click cata", "ItemClickData")
		{
		}

		static ItemClickDataVariableProperty()
		{
			Instance = new ItemClickDataVariableProperty();
		}
	}
}
