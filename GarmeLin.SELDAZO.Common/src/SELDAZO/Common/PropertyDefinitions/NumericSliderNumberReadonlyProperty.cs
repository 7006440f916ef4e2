using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    /// <summary>
    /// Represents a <see cref="bool"/> property for the NumericSliderNumberReadonlyProperty entity.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class NumericSliderNumberReadonlyProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NumericSliderNumberReadonlyProperty
    {
        /// <summary>
        /// No resolver is passed in, so this property keeps the base class's default resolution
        /// rather than the control-info proxy or numeric helper.
        /// </summary>
        public NumericSliderNumberReadonlyProperty()
        {
        }
        /// <summary>
        /// Gets the one and only <see cref="NumericSliderNumberReadonlyProperty"/> instance.
        /// </summary>
        public new static NumericSliderNumberReadonlyProperty Instance { get; } = new NumericSliderNumberReadonlyProperty();
    }
}
