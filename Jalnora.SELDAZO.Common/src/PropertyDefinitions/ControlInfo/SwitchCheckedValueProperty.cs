/*
 * Defines a string property whose static Instance is built once in the static constructor, before
 * any static member is used.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class SwitchCheckedValueProperty : LanviRa.Utils.Property<string>
	{
		private static readonly SwitchCheckedValueProperty instance;

		public static SwitchCheckedValueProperty Instance
		{
			get
			{
				return instance;
			}
		}

		static SwitchCheckedValueProperty()
		{
			instance = new SwitchCheckedValueProperty();
		}
	}
}
