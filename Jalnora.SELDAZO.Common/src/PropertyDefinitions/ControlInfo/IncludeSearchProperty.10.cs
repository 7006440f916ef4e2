/*
 * Defines the boolean property named IncludeSearch, with no further behavior.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class IncludeSearchProperty : Property<bool>
	{
		static IncludeSearchProperty()
		{
			PropertyName = "IncludeSearch";
		}
	}
}
