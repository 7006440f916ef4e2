/*
 * Holds one shared property descriptor for a BusinessAnalysisQueryUpdatePolicy value, created by
 * the static constructor; PropertyDefinition returns that instance's Definition.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public class BAVUpdatePolicyProperty : Property<BusinessAnalysisQueryUpdatePolicy>
	{
		private static BAVUpdatePolicyProperty s_instance;

		public static BAVUpdatePolicyProperty Instance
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
		static BAVUpdatePolicyProperty()
		{
			s_instance = new BAVUpdatePolicyProperty();
		}
	}
}
