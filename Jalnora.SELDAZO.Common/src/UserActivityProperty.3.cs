/*
 * Supplies one shared string property, constructed by the static constructor before first use and
 * reached by all callers through Instance.
 */
#region Using Directives

using LanviRa.Utils;
using Artech.Common.Properties;

#endregion

namespace Jalnora.SELDAZO.Common
{
	public class UserActivityProperty : Property<string>
	{
		#region Static

		private static UserActivityProperty s_instance;

		public static new UserActivityProperty Instance
		{
			get { return UserActivityProperty.s_instance; }
		}

		static UserActivityProperty()
		{
			s_instance = new UserActivityProperty();
        }
        #endregion
    }
}
