/*
 * Exposes one shared string property instance, created at type initialization, through the
 * get-only Instance property.
 */
using LanviRa.Utils;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public class SwitchCheckedValueProperty : Property<string>
    {
        public static SwitchCheckedValueProperty Instance { get; } = new SwitchCheckedValueProperty();
    }
}
