/*
 * Provides one shared SwitchUncheckedValueProperty object through Instance, in the same way as the
 * checked-value class.
 */
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class SwitchUncheckedValueProperty : LanviRa.Utils.Property<string>
	{
		public static SwitchUncheckedValueProperty Instance { get { return _Instance; } }
		/// <summary>
		/// The field is readonly, so Instance returns the same object each time.
		/// </summary>
		private static readonly SwitchUncheckedValueProperty _Instance = new SwitchUncheckedValueProperty();
	}
}
