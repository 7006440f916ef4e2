/*
 * Declares two string property definitions for a switch's checked and unchecked values, each
 * exposed as one shared static instance.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class SwitchCheckedValueProperty : Property<string>
	{
		public static SwitchCheckedValueProperty Instance { get; } = new SwitchCheckedValueProperty();
	}
	public class SwitchUncheckedValueProperty : Property<string>
	{
		public static SwitchUncheckedValueProperty Instance { get; } = new SwitchUncheckedValueProperty();
	}
}
