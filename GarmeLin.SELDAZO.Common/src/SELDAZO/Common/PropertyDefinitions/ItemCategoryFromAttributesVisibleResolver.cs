namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    using Artech.Common.Properties;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
    using Jalnora.SELDAZO.Common.Types;

    /// <summary>
    /// Fully qualified because the base class has the same simple name. This is the same pattern as
    /// the item image resolver.
    /// </summary>
    public class ItemCategoryFromAttributesVisibleResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ItemCategoryFromAttributesVisibleResolver 
    {
        /// <summary>
        /// Gets the name of the data source from property.
        /// </summary>
        /// <returns>Returns the name of the data source from property.</returns>
        protected override string GetDataSourceFromPropertyName()
        {
            // Fully qualified name of the data source property, returned as the name the base
            // class looks for.
            return Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceFromProperty.PropertyName;
        }

        /// <summary>
        /// Get the control type from the properties <paramref name="properties"/>.
        /// </summary>
        /// <param name="properties">The property bag that has the values of the properties.</param>
        /// <returns>The control type value.</returns>
        protected override LanviRaControlType_Enum GetControlType(IPropertyBag properties)
        {
            // Reads the string under the key returned by GetControlTypePropertyName, so both must
            // name the same property.
            return CommonControlInfo.LoadControlTypeEnumFromString(properties.GetPropertyValue<string>(this.GetControlTypePropertyName()));
        }


        /// <summary>
        /// Gets the name of the control type property.
        /// </summary>
        /// <returns>Returns the name of the control type property.</returns>
        protected override string GetControlTypePropertyName()
        {
            return "controlType";
        }

        /// <summary>
        /// Goes through DatasourceFromProperty.Instance, not through the name returned above, so
        /// keep both pointing at the same property.
        /// </summary>
        protected override ControlDataSourceFrom_Enum LoadDataSourceFromString(IPropertyBag properties)
        {
            return DatasourceFromProperty.Instance.GetValue(properties);
        }
    }
}
