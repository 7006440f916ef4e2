/*
 * Visibility rule for properties that apply only when a control takes its items from a data
 * provider. DataSourceFrom must be DataProvider, and the control type must be listed in
 * DatasourceFromProperty.ControlTypesWherePropertyApplies. Both values are read straight from the
 * bag. Subclasses extend the virtual GetDependencies and IsVisible.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using System;
using System.Linq;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public class PropertyVisibleIfDataProviderDatasourceUsedResolver : IVisibleResolver
    {
        protected ControlDataSourceFrom_Enum GetDatasourceFrom(IPropertyBag properties)
        {
            return properties.GetPropertyValue<ControlDataSourceFrom_Enum>(DatasourceFromProperty.PropertyName);
        }

        protected LanviRaControlType_Enum GetControlType(IPropertyBag properties)
        {
            return properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
        }

        public virtual string[] GetDependencies()
        {
            return new string[] { DatasourceFromProperty.PropertyName, "ControlType" , "ControlType"};
        }

        public virtual bool IsVisible(IPropertyBag properties)
        {
            // For example, a DynamicListBox with DataProvider is visible. The same control with
            // Attributes is hidden, and so is an Edit with DataProvider.
            return GetDatasourceFrom(properties) == ControlDataSourceFrom_Enum.DataProvider && DatasourceFromProperty.ControlTypesWherePropertyApplies.Contains(GetControlType(properties));
        }
    }
}
