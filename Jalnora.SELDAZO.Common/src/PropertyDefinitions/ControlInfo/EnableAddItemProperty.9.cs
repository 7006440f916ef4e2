/*
 * Abstract Boolean property whose static constructor sets PropertyName to EnableAddItem.
 */
using Artech.Common.Properties;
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
