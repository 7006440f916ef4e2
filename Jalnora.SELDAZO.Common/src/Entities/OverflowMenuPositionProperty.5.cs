/*
 * Sets the property name "OverflowMenuPosition" and creates the shared instance for this
 * OverflowMenuPositionEnum-typed property when the class is first used.
 */
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.Entities
{
	public class OverflowMenuPositionProperty : Property<OverflowMenuPositionEnum>
	{
		static OverflowMenuPositionProperty()
		{
			PropertyName = "OverflowMenuPosition";

			Instance = new OverflowMenuPositionProperty();
		}
	}
}
