/*
 * Declares an empty abstract boolean property type that sets no property name.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class SortDescriptionsProperty : Property<bool>
    {
    }
}
