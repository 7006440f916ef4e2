/*
 * Abstract string-valued base shared by the numeric min, max and step properties.
 */
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class NumericInStringProperty : Property<string>
	{
	}
}
