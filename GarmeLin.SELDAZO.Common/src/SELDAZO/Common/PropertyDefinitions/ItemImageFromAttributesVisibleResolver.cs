namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    using Artech.Common.Properties;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
    using Jalnora.SELDAZO.Common.Types;

    /// <summary>
    /// Fully qualified because the base class shares this class's simple name. It supplies the
    /// control type lookup and the data source lookup.
    /// </summary>
    public class ItemImageFromAttributesVisibleResolver  : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ItemImageFromAttributesVisibleResolver 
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
        /// Reads the data source through DatasourceFromProperty.Instance rather than through the
        /// name returned above. A change to one does not affect the other.
        /// </summary>
        protected override ControlDataSourceFrom_Enum LoadDataSourceFromString(IPropertyBag properties)
        {
            return DatasourceFromProperty.Instance.GetValue(properties);
        }
    }
}
