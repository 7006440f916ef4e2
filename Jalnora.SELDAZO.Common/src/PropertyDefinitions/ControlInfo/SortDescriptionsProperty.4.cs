/*
 * Abstract boolean property with an empty body; all behaviour is inherited from Property<bool>.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class SortDescriptionsProperty : Property<bool>
    {
    }
}
