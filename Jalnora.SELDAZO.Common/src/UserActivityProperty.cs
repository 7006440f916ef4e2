/*
 * Exposes one shared string property, UserActivityProperty, which the static constructor creates
 * once and Instance returns.
 */
using Jalnora.Common.Properties;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public partial class UserActivityProperty: Property<string>
	{
		public static UserActivityProperty Instance
		{
			get 
			{
				return instance;
			}
		}

		static UserActivityProperty()
		{
			instance = new UserActivityProperty();
		}
	}
}
