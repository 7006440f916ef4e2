/*
 * Abstract boolean property; its static constructor sets the name IncludeSearch before first use.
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
