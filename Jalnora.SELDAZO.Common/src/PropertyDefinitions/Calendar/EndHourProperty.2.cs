/*
 * Declares the integer end-hour property and sets its shared Instance in a static constructor.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
	public class EndHourProperty : Property<int>
	{
		static EndHourProperty()
		{
			Instance = new EndHourProperty();
		}
	}
}
