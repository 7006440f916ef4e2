/*
 * Keeps one shared string property object, built once in the static constructor, and exposes it
 * and its definition through static getters.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public class UserActivityProperty : Property<string>
	{
		private static readonly UserActivityProperty s_instance;

		public static UserActivityProperty Instance
		{
			get
			{
				return s_instance;
			}
		}

		public static Jalnora.Common.Properties.PropDefinition PropertyDefinition
		{
			get
			{
				return Instance.Definition;
			}
		}

		static UserActivityProperty()
		{
			s_instance = new UserActivityProperty();
		}
	}
}
