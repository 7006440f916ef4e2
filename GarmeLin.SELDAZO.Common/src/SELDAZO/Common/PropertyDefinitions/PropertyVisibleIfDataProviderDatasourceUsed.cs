/*
 * Adapts the inherited rule that shows a property only when a data provider datasource is in use.
 * The control type is parsed from the bag's "controlType" string by CommonControlInfo, and the
 * datasource property definition comes from its Instance member.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    public class PropertyVisibleIfDataProviderDatasourceUsed : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.PropertyVisibleIfDataProviderDatasourceUsed
    {
        protected override Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum GetControlType(IPropertyBag properties)
        {
            return CommonControlInfo.LoadControlTypeEnumFromString(properties.GetPropertyValue<string>("controlType"));
        }

        protected override Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceFromProperty GetDatasourceFromProperty()
        {
            return DatasourceFromProperty.Instance;
        }

        public PropertyVisibleIfDataProviderDatasourceUsed()
        {
        }
    }
}
