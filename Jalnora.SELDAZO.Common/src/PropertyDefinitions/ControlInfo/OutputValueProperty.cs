/*
 * Abstract property typed by OutputValue; its static constructor sets PropertyName to
 * "OutputValue".
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class OutputValueProperty : Property<OutputValue>
    {
        static OutputValueProperty()
        {
            PropertyName = "OutputValue";
        }

    }
}
