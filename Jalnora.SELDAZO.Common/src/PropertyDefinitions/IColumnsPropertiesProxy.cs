/*
 * Reports responsive context for a property bag and exposes the columns content distribution
 * property.
 */
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public interface IColumnsPropertiesProxy
    {
        bool IsInResponsiveContext(IPropertyBag properties);
        ColumnsContentDistributionProperty GetColumnsContentDistributionProperty();
    }
}
