/*
 * String property for a switch's checked value, reached through one shared static Instance.
 */
using LanviRa.Utils;


namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public class SwitchCheckedValueProperty : Property<string>
    {
		public static SwitchCheckedValueProperty Instance { get; } = new SwitchCheckedValueProperty();
    }
}
