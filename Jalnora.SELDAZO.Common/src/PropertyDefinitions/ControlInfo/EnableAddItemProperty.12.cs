/*
 * Abstract Boolean property; its static constructor sets PropertyName to "EnableAddItem" before
 * first use.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class EnableAddItemProperty : Property<bool>
    {
        static EnableAddItemProperty()
        {
            PropertyName = "EnableAddItem";
        }
    }
}
