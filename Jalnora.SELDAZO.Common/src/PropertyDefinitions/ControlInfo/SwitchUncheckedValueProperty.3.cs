/*
 * Exposes one shared string property instance, created at type initialization, through the
 * get-only Instance property.
 */
using LanviRa.Utils;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public class SwitchUncheckedValueProperty : Property<string>
    {
        public static SwitchUncheckedValueProperty Instance { get; } = new SwitchUncheckedValueProperty();
    }
}
