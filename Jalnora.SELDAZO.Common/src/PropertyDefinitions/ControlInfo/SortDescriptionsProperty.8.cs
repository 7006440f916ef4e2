/*
 * Abstract Boolean property with an empty body and no PropertyName assignment.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class SortDescriptionsProperty : Property<bool>
	{		
	}
}
