namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    using Artech.Common.Properties;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
    using Jalnora.SELDAZO.Common.Types;

    /// <summary>
    /// Fully qualified because the base class has the same simple name. Unlike the other item
    /// resolvers, it also names the data provider property.
    /// </summary>
    public class ItemFromDataproviderVisibleResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ItemFromDataproviderVisibleResolver
    {
        /// <summary>
        /// Fully qualified name of the data source property, returned as the name the base class
        /// looks for.
        /// </summary>
        protected override string GetDataSourceFromPropertyName()
        {
            return Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceFromProperty.PropertyName;
        }

        /// <summary>
        /// Must match the key under which the edited properties store the data provider reference.
        /// </summary>
        protected override string GetDataProviderPropertyName()
        {
            return "dataProviderReference";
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
        /// Reads the value through DatasourceFromProperty.Instance, independent of the name
        /// returned by GetDataSourceFromPropertyName.
        /// </summary>
        protected override ControlDataSourceFrom_Enum LoadDataSourceFromString(IPropertyBag properties)
        {
            return DatasourceFromProperty.Instance.GetValue(properties);
        }

        /// <summary>
        /// The return type is fully qualified, while the returned instance is resolved by the bare
        /// name in this namespace.
        /// </summary>
        protected override Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceDataProviderProperty GetDataProviderProperty()
        {
            return DatasourceDataProviderProperty.Instance;
        }
    }
}
