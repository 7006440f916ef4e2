/*
 * Exposes one shared instance of a property holding a BusinessAnalysisQueryUpdatePolicy, plus a
 * static shortcut to that instance's definition.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public class BAVUpdatePolicyProperty : Property<BusinessAnalysisQueryUpdatePolicy>
	{
		private static readonly BAVUpdatePolicyProperty instance;

		public static BAVUpdatePolicyProperty Instance { get { return instance; } }
		public static PropDefinition PropertyDefinition { get { return Instance.Definition; } }

		/// <summary>
		/// Runs once, before Instance is first read.
		/// </summary>
		static BAVUpdatePolicyProperty()
		{
			instance = new BAVUpdatePolicyProperty();
		}
	}
}
