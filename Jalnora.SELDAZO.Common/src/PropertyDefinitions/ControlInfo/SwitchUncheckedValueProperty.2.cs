/*
 * Declares a string property exposing one shared instance, created once when the type is
 * initialized.
 */
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class SwitchUncheckedValueProperty : Property<string>
	{
		public static SwitchUncheckedValueProperty Instance { get; } = new SwitchUncheckedValueProperty();
	}
}
