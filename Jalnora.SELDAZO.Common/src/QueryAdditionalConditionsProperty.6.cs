/*
 * Exposes a shared property object for Code values, and its definition, through static accessors.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public class QueryAdditionalConditionsProperty : Property<Code>
	{
		private static QueryAdditionalConditionsProperty m_instance = new QueryAdditionalConditionsProperty();

		public static QueryAdditionalConditionsProperty Instance
		{
			get { return m_instance; }
		}

		public static Jalnora.Common.Properties.PropDefinition PropertyDefinition
		{
			get { return Instance.Definition; }
		}
	}
}
