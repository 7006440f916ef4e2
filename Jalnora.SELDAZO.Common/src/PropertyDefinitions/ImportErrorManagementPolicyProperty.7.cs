/*
 * Gives a CSV import error-policy property its default from the global CSV import action settings.
 * When those settings are null, it uses the enum's zero value.
 */
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class ImportErrorManagementPolicyProperty : Property<ImportErrorManagementPolicyOptions>
	{
		private class MyDefaultResolver : IDefaultResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = GlobalSettings.ImportFromCsvStandardAction?.ImportErrorManagementPolicy ?? default(ImportErrorManagementPolicyOptions);
				// A default is always reported, even when the settings are missing.
				return true;
			}

			public string[] GetDependencies()
			{
				return EmptyStringArray;
			}
		}
	}
}
