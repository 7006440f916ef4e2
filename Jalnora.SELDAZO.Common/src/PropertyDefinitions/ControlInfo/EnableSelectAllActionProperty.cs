/*
 * An abstract boolean property that declares no members.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class EnableSelectAllActionProperty : Property<bool>
	{
	}
}
