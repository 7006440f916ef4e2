/*
 * Base visibility rule for add-item properties. They show for control types in
 * Helpers.ControlsWithAddItem whose data source, as reported by the proxy, is not Domain.
 * Subclasses extend GetDependencies and IsVisible, and may read the control type from another
 * property name.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Linq;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public class EnableAddItemVisibleResolver : IVisibleResolver
    {
        private readonly IControlInfoResolverProxy m_proxy;

        public EnableAddItemVisibleResolver(IControlInfoResolverProxy proxy)
        {
            m_proxy = proxy;
        }

        protected virtual string GetControlTypePropertyName()
        {
            return "ControlType";
        }

        protected virtual LanviRaControlType_Enum GetControlType(IPropertyBag properties)
        {
            return properties.GetPropertyValue<LanviRaControlType_Enum>(GetControlTypePropertyName());
        }

        public virtual string[] GetDependencies()
        {
            // The two inputs IsVisible depends on: control type and DataSourceFrom.
            return new string[] { GetControlTypePropertyName(), DatasourceFromProperty.PropertyName };
        }

        public virtual bool IsVisible(IPropertyBag properties)
        {
            // The data source comes from the proxy, not from the bag. A control type not in the
            // list returns false before the proxy is asked.
            return Helpers.Helpers.ControlsWithAddItem.Contains(GetControlType(properties))
                && m_proxy.GetDataSourceFrom(properties) != Types.ControlDataSourceFrom_Enum.Domain; 
        }
    }
}
