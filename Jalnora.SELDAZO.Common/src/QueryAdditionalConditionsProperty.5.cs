/*
 * Holds one shared property descriptor whose value type is Code, built by the static constructor
 * before first use; PropertyDefinition returns that instance's Definition.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public class QueryAdditionalConditionsProperty : Property<Code>
	{
		private static QueryAdditionalConditionsProperty s_instance;

		public static QueryAdditionalConditionsProperty Instance
		{
			get
			{
				return s_instance;
			}
		}

		public static PropDefinition PropertyDefinition
		{
			get
			{
				return Instance.Definition;
			}
		}
		static QueryAdditionalConditionsProperty()
		{
			s_instance = new QueryAdditionalConditionsProperty();
		}
	}
}
