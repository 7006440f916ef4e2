/*
 * Supplies the default import error policy by reading the standard CSV import action of the
 * property bag's model.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common.Commands;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Genexus.Common.Resolvers;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using System.Dynamic;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class ImportErrorManagementPolicyProperty : Property<ImportErrorManagementPolicyOptions>
	{
		/// <summary>
		/// Returns true in every case, even when the model has no standard action.
		/// </summary>
		private class MyDefaultResolver : IDefaultResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				var model = ResolverHelper.GetModel(properties);

				var action = GlobalSettings.GetImportFromCsvStandardAction(model);

				// With no standard action the coalescing yields 0, which is cast to the enum
				// member whose value is zero.
				value = (ImportErrorManagementPolicyOptions)(action?.ImportErrorManagementPolicy ?? 0);
				return true;
			}

			public string[] GetDependencies()
			{
				// Lists no dependencies on other properties.
				return EmptyStringArray;
			}
		}
	}
}
