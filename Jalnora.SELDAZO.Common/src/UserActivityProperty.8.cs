/*
 * Exposes a shared string property object and its definition through static accessors.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public class UserActivityProperty : Property<string>
	{
		private static UserActivityProperty m_instance = new UserActivityProperty();

		public static UserActivityProperty Instance
		{
			get { return m_instance; }
		}

		public static Jalnora.Common.Properties.PropDefinition PropertyDefinition
		{
			get { return Instance.Definition; }
		}
	}
}
