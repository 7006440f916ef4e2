/*
 * Declares a boolean property definition that sets no property name itself.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class SortDescriptionsProperty : Property<bool>
	{
	}
}
