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
    /// Fully qualified because the base class has the same simple name. Here only the control type
    /// lookup is supplied.
    /// </summary>
    public class NewItemComponentParametersResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NewItemComponentParametersResolver 
    {
        // The base reads the data source through a proxy; this pattern's is ControlInfoResolverProxy (as in ControlInfoProperties.cs).
        public NewItemComponentParametersResolver() : base(ControlInfoResolverProxy.Instance)
        {
        }

        /// <summary>
        /// Get the control type from the properties <paramref name="properties"/>.
        /// </summary>
        /// <param name="properties">The property bag that has the values of the properties.</param>
        /// <returns>The control type value.</returns>
        protected override LanviRaControlType_Enum GetControlType(IPropertyBag properties)
        {
            // Uses the key from GetControlTypePropertyName, so a change to that name also changes
            // what is read here.
            return CommonControlInfo.LoadControlTypeEnumFromString(properties.GetPropertyValue<string>(this.GetControlTypePropertyName()));
        }


        /// <summary>
        /// Gets the name of the control type property.
        /// </summary>
        /// <returns>Returns the name of the control type property.</returns>
        protected override string GetControlTypePropertyName()
        {
            // Must match the control type key the edited properties use. The other resolvers in
            // this set use the same key.
            return "controlType";
        }
    }
}
