/*
 * Keeps one shared string property object for a user activity, built in the static constructor and
 * exposed with its definition.
 */
using Artech.Common.Properties;
using Artech.LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public partial class UserActivityProperty : LanviRa.Utils.Property<string>
	{
		public static UserActivityProperty Instance { get { return it; } }
		public static PropDefinition PropertyDefinition
		{
			get
			{
				return Instance.Definition;
			}
		}

	    static UserActivityProperty()
	    {
	        it = new UserActivityProperty();
	    }
	}
}
