/*
 * Declares an abstract boolean property whose static constructor names it
 * "NumericSliderNumberVisible" once, before first use.
 */
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class NumericSliderNumberVisibleProperty : Property<bool>
	{
		static NumericSliderNumberVisibleProperty()
		{
			NumericSliderNumberVisibleProperty.PropertyName = "NumericSliderNumberVisible";
		}
	}
}
