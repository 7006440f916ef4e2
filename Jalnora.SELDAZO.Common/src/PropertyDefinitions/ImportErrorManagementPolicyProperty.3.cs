	/*
	 * Supplies the default for the import error management policy property. The private resolver
	 * reads the policy from the model's standard CSV import action, uses the enum's default when
	 * that action is null, always reports that a default exists, and declares no dependencies.
	 */
	using Jalnora.SELDAZO.Common;
	using System.Windows.Forms.Design;
	using System.Drawing.Design;
	using Jalnora.Common.Framework.Commands;
	using Jalnora.Common.Properties;
	using LanviRa.Utils;
	using Jalnora.SELDAZO.Common.Entities;
	using Jalnora.Genexus.Common.Resolvers;

	namespace Jalnora.SELDAZO.Common.PropertyDefinitions
	{

		public abstract class ImportErrorManagementPolicyProperty : Property<ImportErrorManagementPolicyOptions>
		{
			private class MyDefaultResolver : IDefaultResolver, IResolver
			{
				public bool GetDefaultValue(IPropertyBag properties, out object value)
				{
					var action = GlobalSettings.GetImportFromCsvStandardAction(ResolverHelper.GetModel(properties));
					value = action?.ImportErrorManagementPolicy ?? default(ImportErrorManagementPolicyOptions);
					return true;

				}

				public string[] GetDependencies()
				{
					return EmptyStringArray;
				}
			}
		}
	}
