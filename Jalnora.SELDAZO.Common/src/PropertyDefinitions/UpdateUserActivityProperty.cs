/*
 * Provides the shared "Update user activity" property, stored as UserActivityUpdate. Apart from
 * this name and label, all behaviour comes from UserActivityPropertyBase.
 */
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public class UpdateUserActivityProperty : UserActivityPropertyBase
	{
		public static readonly UpdateUserActivityProperty Instance = new UpdateUserActivityProperty();
		private UpdateUserActivityProperty() : base("UserActivityUpdate", "Update user activity")
		{
			
		}
    }
}
