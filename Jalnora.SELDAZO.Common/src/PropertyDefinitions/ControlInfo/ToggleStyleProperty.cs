/*
 * Abstract property typed by ToggleStyle; its static constructor, run once before first use, sets
 * PropertyName to "ToggleStyle".
 */
using Artech.Architecture.UI.Framework.Properties;
using Jalnora.SELDAZO.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class ToggleStyleProperty : Property<ToggleStyle>
    {
        static ToggleStyleProperty()
        {
            PropertyName = "ToggleStyle";
        }

    }
}
