/*
 * Supplies the inherited item-descriptions resolver with the inputs it depends on. The control
 * type is parsed from the bag's "controlType" string by CommonControlInfo. Two property
 * definitions, the datasource source and the data provider datasource, are each returned through
 * their Instance member.
 */
using Artech.Common.Properties;
using GarmeLin.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    public class DataProviderItemDescriptionsResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DataProviderItemDescriptionsResolver
    {
        protected override Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum GetControlType(IPropertyBag properties)
        {
            return CommonControlInfo.LoadControlTypeEnumFromString(properties.GetPropertyValue<string>("controlType"));
        }
        protected override Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceFromProperty GetDatasourceFromProperty()
        {
            return DatasourceFromProperty.Instance;
        }

        protected override Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceDataProviderProperty GetDatasourceDataproviderProperty()
        {
            // Both definitions are taken from Instance members rather than built here, so this
            // resolver creates no property definitions of its own.
            return DatasourceDataProviderProperty.Instance;
        }

        public DataProviderItemDescriptionsResolver() : base() {}
    }
}
