using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Represents a <see cref="bool"/> property for the NumericSliderNumberVisibleProperty entity.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class NumericSliderNumberVisibleProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NumericSliderNumberVisibleProperty
	{
		/// <summary>
		/// No resolver is passed in, so this property keeps the base class's default resolution
		/// rather than the control-info proxy.
		/// </summary>
		public NumericSliderNumberVisibleProperty()
         {
         }
		/// <summary>
		/// Gets the one and only <see cref="NumericSliderNumberVisibleProperty"/> instance.
		/// </summary>
		public new static NumericSliderNumberVisibleProperty Instance { get; } = new NumericSliderNumberVisibleProperty();
	}
}
