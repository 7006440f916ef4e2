/*
 * Singleton property for the insert user activity setting, stored as UserActivityInsert.
 */
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// InsertUserActivity Property Definiton
	/// </summary>
	public class InsertUserActivityProperty : UserActivityPropertyBase
	{
		/// <summary>
		/// The only instance, since the constructor is private.
		/// </summary>
		public static readonly InsertUserActivityProperty Instance = new InsertUserActivityProperty();

		private InsertUserActivityProperty()
			: base(name: "UserActivityInsert",
					displayName: "Insert user activity")
		{
		}
	}
}
