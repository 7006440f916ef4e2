/*
 * Abstract string property; its static constructor sets PropertyName to "Mask".
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class MaskProperty : Property<string>
    {
        static MaskProperty()
        {
            PropertyName = "Mask";
        }
    }

}
