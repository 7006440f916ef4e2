/*
 * Exposes the shared numeric slider readonly property as a singleton for this builder. Here the
 * base constructor takes no resolver, unlike the control info properties.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class NumericSliderNumberReadonlyProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NumericSliderNumberReadonlyProperty
	{
		public static NumericSliderNumberReadonlyProperty Instance { get; } = new NumericSliderNumberReadonlyProperty();

		public NumericSliderNumberReadonlyProperty() : base()
		{
		}
	}
}
