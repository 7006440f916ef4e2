/*
 * Same pattern as the checked-value property: the static constructor creates a single instance,
 * and Instance returns that same object on every call.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class SwitchUncheckedValueProperty : Property<string>
	{
		private static SwitchUncheckedValueProperty _instance;

		static SwitchUncheckedValueProperty()
		{
			_instance = new SwitchUncheckedValueProperty();
		}

		public static SwitchUncheckedValueProperty Instance { get { return _instance; } }
	}
}
