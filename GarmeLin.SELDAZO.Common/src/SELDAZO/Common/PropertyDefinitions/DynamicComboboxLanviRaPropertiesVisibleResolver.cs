namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    using Artech.Common.Properties;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
    using Jalnora.SELDAZO.Common.Types;

    /// <summary>
    /// Derives from the base resolver and only supplies where the control type is read; the
    /// visibility rule itself lives in the base class.
    /// </summary>
    public class DynamicComboboxLanviRaPropertiesVisibleResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DynamicComboboxLanviRaPropertiesVisibleResolver   
    {
        /// <summary>
        /// Get the control type from the properties <paramref name="properties"/>.
        /// </summary>
        /// <param name="properties">The property bag that has the values of the properties.</param>
        /// <returns>The control type value.</returns>
        protected override LanviRaControlType_Enum GetControlType(IPropertyBag properties)
        {
            // Reads the raw string under the key from GetControlTypePropertyName, so the two
            // methods must name the same property. Renaming the key in one place only would make
            // the lookup miss it.
            return CommonControlInfo.LoadControlTypeEnumFromString(properties.GetPropertyValue<string>(this.GetControlTypePropertyName()));
        }


        /// <summary>
        /// Gets the name of the control type property.
        /// </summary>
        /// <returns>Returns the name of the control type property.</returns>
        protected override string GetControlTypePropertyName()
        {
            // Must match the key under which the edited properties store the control type.
            return "controlType";
        }
    }
}
