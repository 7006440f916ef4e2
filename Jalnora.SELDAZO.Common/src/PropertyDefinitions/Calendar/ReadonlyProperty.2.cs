/*
 * A boolean property; its static constructor sets the shared Instance.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
	public class ReadonlyProperty : Property<bool>
	{
		static ReadonlyProperty()
		{
			Instance = new ReadonlyProperty();
		}
	}
}
