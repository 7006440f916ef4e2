/*
 * Declares an abstract string-valued property type that adds no members.
 */
using Artech.Common.Properties;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class SearchFieldInviteMessageProperty : Property<string>
	{
	}
}
