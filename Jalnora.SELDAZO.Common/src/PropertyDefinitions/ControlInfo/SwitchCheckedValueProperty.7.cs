/*
 * String property that exposes one shared instance through Instance; the static constructor builds
 * it once, before the type is first used.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class SwitchCheckedValueProperty : Property<string>
	{
		private static SwitchCheckedValueProperty _instance;

		static SwitchCheckedValueProperty()
		{
			_instance = new SwitchCheckedValueProperty();
		}

		public static SwitchCheckedValueProperty Instance { get { return _instance; } }
	}
}
