/*
 * Supplies the default import error policy from the global CSV import action settings, and falls
 * back to None when no such settings exist.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class ImportErrorManagementPolicyProperty : Property<ImportErrorManagementPolicyOptions>
	{
		#region Private classes

		private class MyDefaultResolver : IDefaultResolver
		{
			#region IDefaultResolver implementation

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				var actionSettings = GlobalSettings.ImportFromCsvStandardAction;
				value = actionSettings != null ? actionSettings.ImportErrorManagementPolicy : ImportErrorManagementPolicyOptions.None;
				// Always reports that a default exists.
				return true;
			}

			public string[] GetDependencies()
			{
				// The default does not depend on any other property.
				return EmptyStringArray;
			}

			#endregion
		}

		#endregion
	}
}
