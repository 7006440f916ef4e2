/*
 * Declares an abstract boolean property whose static constructor sets its lookup name to
 * IncludeSearch.
 */
using Artech.Common.Properties;
using LanviRa.Resources;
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
