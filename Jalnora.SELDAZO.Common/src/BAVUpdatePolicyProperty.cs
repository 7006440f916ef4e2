/*
 * Holds the single shared "UpdatePolicy" property of type BusinessAnalysisQueryUpdatePolicy, which
 * defaults to ParametersAndConditions. Its definition is exposed through the static Instance.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public class BAVUpdatePolicyProperty : LanviRa.Utils.Property<BusinessAnalysisQueryUpdatePolicy>
	{

		public static PropDefinition PropertyDefinition
		{
			get { return Instance.Definition; }
		}

		protected BAVUpdatePolicyProperty()
			: base("UpdatePolicy", "Update policy")
		{
			DefaultValue = BusinessAnalysisQueryUpdatePolicy.ParametersAndConditions;
		}

		public static BAVUpdatePolicyProperty Instance { get; } = new BAVUpdatePolicyProperty();
	}
}
