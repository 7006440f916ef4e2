/*
 * Exposes a shared property object for BusinessAnalysisQueryUpdatePolicy values, and its
 * definition, through static accessors.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public class BAVUpdatePolicyProperty : Property<BusinessAnalysisQueryUpdatePolicy>
	{
		private static BAVUpdatePolicyProperty m_instance = new BAVUpdatePolicyProperty();

		public static BAVUpdatePolicyProperty Instance
		{
			get { return m_instance; }
		}

		public static PropDefinition PropertyDefinition
		{
			// Every call reads the definition of the same static instance.
			get { return Instance.Definition; }
		}
	}
}
