/*
 * Exposes a single shared instance of a string-valued property through Instance.
 */
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class SwitchCheckedValueProperty : LanviRa.Utils.Property<string>
	{
		public static SwitchCheckedValueProperty Instance { get { return _Instance; } }
		/// <summary>
		/// Created once when the type is initialized.
		/// </summary>
		private static readonly SwitchCheckedValueProperty _Instance = new SwitchCheckedValueProperty();
	}
}
