/*
 * Supplies the default import error policy from the global CSV import settings, falling back to
 * ManageAndContinue when no standard action is configured.
 */
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Packaging;
using Jalnora.Common.Properties;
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
				// If ImportFromCsvStandardAction is null, ?. gives null and ?? picks
				// ManageAndContinue. The result is then boxed into value.
				value = (ImportErrorManagementPolicyOptions)(Entities.GlobalSettings.ImportFromCsvStandardAction?.ImportErrorManagementPolicy ?? ImportErrorManagementPolicyOptions.ManageAndContinue);
				// Always reports that a default was produced.
				return true;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public string[] GetDependencies()
			{
				// An empty list matches GetDefaultValue, which reads nothing from the bag.
				return ImportErrorManagementPolicyProperty.EmptyStringArray;
			}
		}
	}
}
