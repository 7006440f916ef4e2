/*
 * Abstract property holding an ObjectParametersType value; its static constructor sets
 * PropertyName to "Parameters".
 */
using Artech.Common.Properties;
using Artech.Common.Properties.Types;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class DatasourceDataproviderParametersProperty : Property<ObjectParametersType>
    {
        static DatasourceDataproviderParametersProperty() { PropertyName = "Parameters"; }
    }
}
