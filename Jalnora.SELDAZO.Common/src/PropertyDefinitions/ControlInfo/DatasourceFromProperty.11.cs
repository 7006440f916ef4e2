/*
 * Declares an abstract ControlDataSourceFrom_Enum property that sets no property name.
 */
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class DatasourceFromProperty : Property<ControlDataSourceFrom_Enum>
    {
    }
}
