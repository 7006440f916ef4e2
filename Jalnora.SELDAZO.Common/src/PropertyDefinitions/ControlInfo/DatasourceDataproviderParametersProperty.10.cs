/*
 * Declares an abstract ObjectParametersType property whose static constructor sets PropertyName to
 * "Parameters".
 */
using LanviRa.Utils;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class DatasourceDataproviderParametersProperty : Property<ObjectParametersType>
    {
        static DatasourceDataproviderParametersProperty()
        {
            PropertyName = "Parameters";
        }
    }
}
