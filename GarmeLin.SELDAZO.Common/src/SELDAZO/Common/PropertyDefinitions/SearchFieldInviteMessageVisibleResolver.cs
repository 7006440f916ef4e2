namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    using Artech.Common.Properties;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
    using Jalnora.SELDAZO.Common.Types;

    /// <summary>
    /// Fully qualified because the base class shares this class's simple name. The bare name would
    /// refer to this class itself.
    /// </summary>
    public class SearchFieldInviteMessageVisibleResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SearchFieldInviteMessageVisibleResolver  
    {
        /// <summary>
        /// Get the control type from the properties <paramref name="properties"/>.
        /// </summary>
        /// <param name="properties">The property bag that has the values of the properties.</param>
        /// <returns>The control type value.</returns>
        protected override LanviRaControlType_Enum GetControlType(IPropertyBag properties)
        {
            // Reads the string under the key returned below and converts it with
            // CommonControlInfo. The two methods must agree on the key.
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
