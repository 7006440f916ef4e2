/*
 * Declares an abstract string property with no members of its own.
 */
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class SearchFieldInviteMessageProperty : Property<string>
	{
	}
}
