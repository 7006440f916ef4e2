/*
 * Declares two string properties, each exposing one shared instance through a static read-only
 * property created when its class is initialized.
 */
using LanviRa.Resources;
using Artech.Genexus.Common;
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
