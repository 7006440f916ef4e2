/*
 * Declares an abstract boolean property whose static constructor names it EnableAddItem.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class EnableAddItemProperty : LanviRa.Utils.Property<bool>
    {
		static EnableAddItemProperty()
		{
			PropertyName = "EnableAddItem";
		}
	}
}
