/*
 * Declares an abstract boolean property whose static constructor names it "EnableAddItem" before
 * first use.
 */
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class EnableAddItemProperty : Property<bool>
	{
		static EnableAddItemProperty()
		{
			EnableAddItemProperty.PropertyName = "EnableAddItem";
		}
	}
}
