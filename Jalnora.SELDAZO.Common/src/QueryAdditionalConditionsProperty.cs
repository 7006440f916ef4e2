/*
 * Defines one shared additionalConditions property holding Code, with a description but no
 * category, reachable through Instance or PropertyDefinition.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public class QueryAdditionalConditionsProperty : Property<Code>
	{
		public static PropDefinition PropertyDefinition => Instance.Definition;

		/// <summary>
		/// The constructor is protected, so Instance is the only object this class creates.
		/// </summary>
		protected QueryAdditionalConditionsProperty() : base("additionalConditions", "Additional conditions")
		{
			Description = "Additional condition added to the query.";
		}

		public static QueryAdditionalConditionsProperty Instance { get; } = new QueryAdditionalConditionsProperty();
	}
}
