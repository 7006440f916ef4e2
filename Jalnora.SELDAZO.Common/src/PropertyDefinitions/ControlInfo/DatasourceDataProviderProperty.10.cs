/*
 * Declares an abstract KBObjectReference property whose static constructor sets PropertyName to
 * "DataProvider".
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class DatasourceDataProviderProperty : Property<Jalnora.Architecture.Common.Objects.KBObjectReference>
    {
        static DatasourceDataProviderProperty()
        {
            PropertyName = "DataProvider";
        }

    }
}
