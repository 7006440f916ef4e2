/*
 * Singleton property for the display user activity setting, stored as UserActivityDisplay.
 */
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// DisplayUserActivity Property Definiton
	/// </summary>
	public class DisplayUserActivityProperty : UserActivityPropertyBase
	{
		/// <summary>
		/// The only instance, since the constructor is private.
		/// </summary>
		public static readonly DisplayUserActivityProperty Instance = new DisplayUserActivityProperty();

		private DisplayUserActivityProperty()
			: base(name: "UserActivityDisplay",
					displayName: "Display user activity")
		{
		}
	}
}
