/*
 * Declares an abstract boolean property whose static constructor sets its name to
 * NumericSliderNumberReadonly.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class NumericSliderNumberReadonlyProperty : LanviRa.Utils.Property<bool>
    {
		static NumericSliderNumberReadonlyProperty()
		{
			PropertyName = "NumericSliderNumberReadonly";
		}
	}
}
