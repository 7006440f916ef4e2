/*
 * Declares an abstract boolean property whose static constructor names it
 * "NumericSliderNumberReadonly" once, before first use.
 */
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class NumericSliderNumberReadonlyProperty : Property<bool>
	{
		static NumericSliderNumberReadonlyProperty()
		{
			NumericSliderNumberReadonlyProperty.PropertyName = "NumericSliderNumberReadonly";
		}
	}
}
