/*
 * Declares an abstract boolean property type that adds nothing to its base.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class SortDescriptionsProperty : Property<bool>
    {
    }
}
