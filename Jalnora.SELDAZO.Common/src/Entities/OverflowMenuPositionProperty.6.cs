/*
 * Defines a property typed by OverflowMenuPositionEnum; its static constructor sets the property's
 * registered name and creates the shared Instance.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using LanviRa.Helpers;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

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
