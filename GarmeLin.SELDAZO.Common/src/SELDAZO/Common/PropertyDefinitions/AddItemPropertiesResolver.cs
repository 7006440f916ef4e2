namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    using Artech.Common.Properties;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
    using LanviRa.Resources;
    using System.Linq;
    using Jalnora.SELDAZO.Common.Types;

    /// <summary>
    /// The base class has the same simple name, so it is fully qualified. Inside this namespace the
    /// bare name would resolve to this class and make it its own base.
    /// </summary>
    public class AddItemPropertiesResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.AddItemPropertiesResolver   
    {
        // The base reads the data source through a proxy; this pattern's is ControlInfoResolverProxy (as in ControlInfoProperties.cs).
        public AddItemPropertiesResolver() : base(ControlInfoResolverProxy.Instance)
        {
        }

        /// <summary>
        /// Get the control type from the properties <paramref name="properties"/>.
        /// </summary>
        /// <param name="properties">The property bag that has the values of the properties.</param>
        /// <returns>The control type value.</returns>
        protected override LanviRaControlType_Enum GetControlType(IPropertyBag properties)
        {
            // Uses GetControlTypePropertyName rather than a literal, so an override of that method
            // also changes which property is read here.
            return CommonControlInfo.LoadControlTypeEnumFromString(properties.GetPropertyValue<string>(this.GetControlTypePropertyName()));
        }


        /// <summary>
        /// Gets the name of the control type property.
        /// </summary>
        /// <returns>Returns the name of the control type property.</returns>
        protected override string GetControlTypePropertyName()
        {
            // Must match the key under which the edited properties store the control type. Every
            // resolver in this set uses the same key.
            return "controlType";
        }
    }
}
