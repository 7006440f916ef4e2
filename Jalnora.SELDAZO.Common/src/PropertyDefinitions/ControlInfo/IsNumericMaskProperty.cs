/*
 * Abstract Boolean property; its static constructor sets PropertyName to "IsNumericMask" before
 * first use.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class IsNumericMaskProperty : Property<bool>
    {
        static IsNumericMaskProperty()
        {
            PropertyName = "IsNumericMask";
        }

    }
}
