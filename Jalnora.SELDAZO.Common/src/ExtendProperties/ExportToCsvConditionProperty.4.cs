/*
 * Declares an abstract property holding a Code value, with no members.
 */
using Artech.Common.Helpers;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
	public abstract class ExportToCsvConditionProperty : Property<Code>
	{
	}
}
