/*
 * When this type is first initialized, its static constructor assigns an instance of this subclass
 * to the inherited Instance.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class ColumnsResponsiveSizesProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ColumnsResponsiveSizesProperty
    {
        static ColumnsResponsiveSizesProperty()
        {
            ColumnsResponsiveSizesProperty.Instance = new ColumnsResponsiveSizesProperty() { };
        }
    }
}
