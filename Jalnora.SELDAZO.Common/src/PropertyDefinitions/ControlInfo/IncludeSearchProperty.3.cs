/*
 * Declares an abstract boolean property type with no members of its own.
 */
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class IncludeSearchProperty : Property<bool>
	{
	}
}
