/*
 * The static constructor builds the only item double-click data variable property, since the
 * private constructor is called nowhere else.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class ItemDoubleClickDataVariableProperty : VariableNamePropertyBase
	{
		ItemDoubleClickDataVariableProperty()
			: base("ItemDoubleClickData", "Item double click cata", "ItemDoubleClickData")
		{
		}

		static ItemDoubleClickDataVariableProperty()
		{
			Instance = new ItemDoubleClickDataVariableProperty();
		}
	}
}
