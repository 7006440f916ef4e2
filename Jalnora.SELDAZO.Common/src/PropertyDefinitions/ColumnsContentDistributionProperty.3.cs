/*
 * Supplies the visibility rule for the content-distribution property. The nested resolver shows it
 * only when the proxy reports a responsive context for the given property bag, and it declares no
 * dependencies on other properties.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public abstract partial class ColumnsContentDistributionProperty : Property<ColumnsContentDistribution>
    {
        private partial class LocalVisibleResolver : IVisibleResolver
        {
            public LocalVisibleResolver(IColumnsPropertiesProxy proxy)
            {
                this.proxy = proxy;
            }

            public string[] GetDependencies()
            {
                return new string[0];
            }

            public bool IsVisible(IPropertyBag properties)
            {
                return proxy.IsInResponsiveContext(properties);
            }
        }
    }
}
