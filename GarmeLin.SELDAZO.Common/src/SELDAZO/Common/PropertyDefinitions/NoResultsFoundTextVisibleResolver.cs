namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    using Artech.Common.Properties;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
    using Jalnora.SELDAZO.Common.Types;

    /// <summary>
    /// Fully qualified because the base class has the same simple name. Only the control type
    /// lookup is supplied.
    /// </summary>
    public class NoResultsFoundTextVisibleResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NoResultsFoundTextVisibleResolver
    {
        /// <summary>
        /// Get the control type from the properties <paramref name="properties"/>.
        /// </summary>
        /// <param name="properties">The property bag that has the values of the properties.</param>
        /// <returns>The control type value.</returns>
        protected override LanviRaControlType_Enum GetControlType(IPropertyBag properties)
        {
            // Reads the string under the key returned by GetControlTypePropertyName. Keep the two
            // methods in step.
            return CommonControlInfo.LoadControlTypeEnumFromString(properties.GetPropertyValue<string>(this.GetControlTypePropertyName()));
        }


        /// <summary>
        /// Gets the name of the control type property.
        /// </summary>
        /// <returns>Returns the name of the control type property.</returns>
        protected override string GetControlTypePropertyName()
        {
            // Must match the control type key the edited properties use.
            return "controlType";
        }
    }
}
