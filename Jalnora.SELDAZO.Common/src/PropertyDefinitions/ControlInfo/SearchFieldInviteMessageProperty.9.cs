/*
 * Declares a string property definition that sets no property name itself.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class SearchFieldInviteMessageProperty : Property<string>
	{
	}
}
