/*
 * A boolean property whose static constructor assigns its single shared Instance.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
	public class MonthViewEnabledProperty : Property<bool>
	{
		static MonthViewEnabledProperty()
		{
			Instance = new MonthViewEnabledProperty();
		}
	}
}
