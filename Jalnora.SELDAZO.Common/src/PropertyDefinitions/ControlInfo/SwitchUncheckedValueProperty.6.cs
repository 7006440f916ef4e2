/*
 * String property for a switch's unchecked value, reached through one shared static Instance.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public class SwitchUncheckedValueProperty : Property<string>
    {
		public static SwitchUncheckedValueProperty Instance { get; } = new SwitchUncheckedValueProperty();
    }
}
