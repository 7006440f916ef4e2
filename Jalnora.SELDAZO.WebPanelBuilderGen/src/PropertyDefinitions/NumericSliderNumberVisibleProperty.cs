/*
 * Exposes the shared numeric slider number-visible property as a singleton for this builder. Here
 * the base constructor takes no resolver, unlike the control info properties.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class NumericSliderNumberVisibleProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NumericSliderNumberVisibleProperty
	{
		public static NumericSliderNumberVisibleProperty Instance { get; } = new NumericSliderNumberVisibleProperty();

		public NumericSliderNumberVisibleProperty() : base()
		{
		}
	}
}
