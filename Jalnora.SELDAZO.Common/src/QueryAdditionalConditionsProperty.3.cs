/*
 * Exposes one shared instance of a property holding Code, plus a static shortcut to that
 * instance's definition.
 */
using LanviRa.Utils;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common
{
	public class QueryAdditionalConditionsProperty : Property<Code>
	{
		private static readonly QueryAdditionalConditionsProperty instance;

		public static QueryAdditionalConditionsProperty Instance { get { return instance; } }
		public static PropDefinition PropertyDefinition { get { return Instance.Definition; } }

		/// <summary>
		/// Runs once, before Instance is first read.
		/// </summary>
		static QueryAdditionalConditionsProperty()
		{
			instance = new QueryAdditionalConditionsProperty();
		}
	}

}
