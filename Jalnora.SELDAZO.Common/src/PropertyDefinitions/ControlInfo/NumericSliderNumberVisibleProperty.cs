/*
 * Declares an abstract boolean property whose static constructor sets its name to
 * NumericSliderNumberVisible.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class NumericSliderNumberVisibleProperty : LanviRa.Utils.Property<bool>
    {
		static NumericSliderNumberVisibleProperty()
		{
			PropertyName = "NumericSliderNumberVisible";
		}
	}
}
