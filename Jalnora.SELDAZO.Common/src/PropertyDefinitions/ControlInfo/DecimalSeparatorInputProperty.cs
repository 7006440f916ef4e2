/*
 * Abstract property typed by DecimalSeparatorInput; its static constructor sets PropertyName to
 * "DecimalSeparatorInput".
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class DecimalSeparatorInputProperty : Property<DecimalSeparatorInput>
    {
        static DecimalSeparatorInputProperty()
        {
            PropertyName = "DecimalSeparatorInput";
        }

    }
}
