/*
 * Declares an abstract boolean property whose static constructor sets its lookup name to
 * EnableAddItem.
 */
using Artech.Common.Properties;
using LanviRa.Resources;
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
