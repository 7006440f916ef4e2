/*
 * Builds the text of a K2BIsAuthorizedActivityName call from an ISecurity. Entity, transaction and
 * user activity become !-prefixed quoted literals, and the activity type becomes a
 * K2BStandardActivityType member. The object name is given the same way, or &PgmName when
 * ObjectName is null.
 */
namespace Jalnora.SELDAZO.Common
{
	public static class Security
	{
		public static string CheckSecurityCode(ISecurity security)
		{
			return "K2BIsAuthorizedActivityName(" + SecurityParameters(security) + ")";
		}

		private static string SecurityParameters(ISecurity security)
		{
			return string.Format(@"!""{0}"", !""{1}"", {2}, !""{3}"", {4}",
				security.EntityName,
				security.TransactionName,
				"K2BStandardActivityType." + security.StandardActivityType.ToString(),
				security.UserActivity,
				GetObjectName(security));
		}

		public static string GetObjectName(ISecurity security)
		{
			return (security.ObjectName == null ? "&PgmName" : "!\"" + security.ObjectName + "\"");
		}
	}
}
