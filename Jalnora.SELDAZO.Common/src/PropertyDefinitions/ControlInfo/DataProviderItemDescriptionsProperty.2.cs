/*
 * Abstract string property whose static constructor, run once before the class is first used, sets
 * PropertyName to "DataProviderItemDescriptions".
 */
using Artech.Architecture.UI.Framework.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class DataProviderItemDescriptionsProperty : Property<string>
    {
        static DataProviderItemDescriptionsProperty()
        {
            PropertyName = "DataProviderItemDescriptions";
        }
    }
}
