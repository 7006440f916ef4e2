/*
 * When this type is first initialized, its static constructor assigns an instance of this subclass
 * to the inherited static Instance.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class ColumnsContentDistributionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ColumnsContentDistributionProperty
    {
        static ColumnsContentDistributionProperty()
        {
            ColumnsContentDistributionProperty.Instance = new ColumnsContentDistributionProperty();
        }
    }
}
