/*
 * Decides when the responsive-sizes property is visible. It must be in a responsive context, and
 * the content-distribution property must resolve to ColumnsPercentages. The resolver names
 * ContentDistribution as its dependency, which matches the second condition it reads.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils;
namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public abstract partial class ColumnsResponsiveSizesProperty : Property<ResponsiveSizes>
    {
        private partial class LocalVisibleResolver : IVisibleResolver
        {
            public LocalVisibleResolver(IColumnsPropertiesProxy proxy)
            {
                this.proxy = proxy;
            }

            public string[] GetDependencies()
            {
                return new string[]
                {
                    "ContentDistribution"
                };
            }

            public bool IsVisible(IPropertyBag properties)
            {
                // The && short-circuits, so the distribution value is read only when the bag is in
                // a responsive context.
                return this.proxy.IsInResponsiveContext(properties) && this.proxy.GetColumnsContentDistributionProperty().GetValue(properties) == ColumnsContentDistribution.ColumnsPercentages;
            }
        }
    }
}
