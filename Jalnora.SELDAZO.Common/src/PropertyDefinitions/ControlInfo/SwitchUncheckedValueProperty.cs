/*
 * Defines a string property whose static Instance is created once by the static constructor and
 * then returned unchanged on every access.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class SwitchUncheckedValueProperty : LanviRa.Utils.Property<string>
	{
		private static readonly SwitchUncheckedValueProperty instance;

		public static SwitchUncheckedValueProperty Instance
		{
			get
			{
				return instance;
			}
		}

		static SwitchUncheckedValueProperty()
		{
			instance = new SwitchUncheckedValueProperty();
		}
	}
}
