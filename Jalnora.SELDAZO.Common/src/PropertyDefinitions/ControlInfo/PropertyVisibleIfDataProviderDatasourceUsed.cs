/*
 * Base visibility resolver that shows a property only when two conditions hold. The datasource
 * property given by the subclass must read DataProvider. The subclass's control type must also be
 * in DatasourceFromProperty.ControlTypesWherePropertyApplies.
 */
using System.Linq;

using Artech.Common.Properties;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract partial class PropertyVisibleIfDataProviderDatasourceUsed : IVisibleResolver
    {
        protected abstract LanviRaControlType_Enum GetControlType(IPropertyBag properties);
        protected abstract DatasourceFromProperty GetDatasourceFromProperty();

        public string[] GetDependencies()
        {
            // Both spellings of the control-type property name are listed as dependencies, next to
            // the datasource property.
            return new[] {DatasourceFromProperty.PropertyName, "controlType", "ControlType"};
        }

        public bool IsVisible(IPropertyBag properties)
        {
            return GetDatasourceFromProperty().GetValue(properties) == ControlDataSourceFrom_Enum.DataProvider
                    && DatasourceFromProperty.ControlTypesWherePropertyApplies.Contains(GetControlType(properties));
        }
    }
}
