/*
 * Declares a string property exposing one shared instance, created once when the type is
 * initialized.
 */
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class SwitchCheckedValueProperty : Property<string>
	{
		public static SwitchCheckedValueProperty Instance { get; } = new SwitchCheckedValueProperty();
	}
}
