/*
 * Abstract policy property for Import from CSV errors, shown only while the subclass's
 * ImportFromCsvProperty is visible and enabled. Its default is the policy of the model's standard
 * import action, or StopOnError when the model has none.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	using static GlobalSettings;
	public abstract class ImportErrorManagementPolicyProperty : LanviRa.Utils.Property<ImportErrorManagementPolicyOptions>
	{
		private class MyDefaultResolver : IDefaultResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				IImportAction ImportFromCSV = GetImportFromCsvStandardAction(ResolverHelper.GetModel(properties));
				// A null action falls back to StopOnError, so a default is always given.
				value = ImportFromCSV?.ImportErrorManagementPolicy ?? ImportErrorManagementPolicyOptions.StopOnError;
				return true;
			}

			public string[] GetDependencies()
			{
				return EmptyStringArray;
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		protected ImportErrorManagementPolicyProperty() : base("ImportErrorManagementPolicy", "Import error management policy")
		{
			Category = "item\\Import from CSV";
			Description = "Defines how execution errors must be handled.";
			// The abstract getter runs here, inside the base constructor and before any subclass
			// constructor body, so an override must not rely on fields the subclass sets there.
			VisibleResolver = new ImportFromCsvProperty.ChildVisibleResolver(ImportFromCsvProperty);
			DefaultResolver = new MyDefaultResolver();
		}

		protected abstract ImportFromCsvProperty ImportFromCsvProperty { get; }
	}
}
