/*
 * Abstract property holding a CasingValue; its static constructor sets PropertyName to "Casing".
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class CasingProperty : Property<CasingValue>
    {
        static CasingProperty()
        {
            PropertyName = "Casing";
        }
    }
}
