/*
 * Singleton property for the delete user activity setting, stored as UserActivityDelete.
 */
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// DeleteUserActivity Property Definiton
	/// </summary>
	public class DeleteUserActivityProperty : UserActivityPropertyBase
	{
		/// <summary>
		/// The only instance, since the constructor is private.
		/// </summary>
		public static readonly DeleteUserActivityProperty Instance = new DeleteUserActivityProperty();

		private DeleteUserActivityProperty()
			: base(name: "UserActivityDelete",
					displayName: "Delete user activity")
		{
		}
	}
}
