/*
 * Defines the boolean property named EnableAddItem, with no further behavior.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class EnableAddItemProperty : Property<bool>
	{
		static EnableAddItemProperty()
		{
			PropertyName = "EnableAddItem";
		}
	}
}
