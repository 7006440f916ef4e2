/*
 * Supplies the default import error policy by copying it from the global CSV import action, or
 * using the enum's zero value when no action is set.
 */
using System.Runtime.CompilerServices;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class ImportErrorManagementPolicyProperty : Property<ImportErrorManagementPolicyOptions>
	{
		private class MyDefaultResolver : IDefaultResolver
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				object importFromCsvStandardAction = GlobalSettings.ImportFromCsvStandardAction;
				ImportErrorManagementPolicyOptions policy;
				if (importFromCsvStandardAction != null)
				{
					policy = ((IImportAction)importFromCsvStandardAction).ImportErrorManagementPolicy;
				}
				else
				{
					policy = default(ImportErrorManagementPolicyOptions);
				}
				value = policy;
				// Returns true on both paths, so a default is always reported.
				return true;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public string[] GetDependencies() => EmptyStringArray;
		}
	}
}
