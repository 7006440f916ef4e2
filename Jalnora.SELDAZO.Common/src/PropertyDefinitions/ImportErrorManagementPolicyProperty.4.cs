/*
 * Supplies the default error-handling policy for an import property. The default is taken from the
 * model's standard CSV import action, so the property starts out with whatever policy that global
 * setting holds.
 */
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Entities;
 
namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public abstract class ImportErrorManagementPolicyProperty : Property<ImportErrorManagementPolicyOptions>
    {
        #region MyDefaultResolver
        private class MyDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                var model = ResolverHelper.GetModel(properties);
                var importAction = GlobalSettings.GetImportFromCsvStandardAction(model);
                // When the model has no standard action, the enum's zero value is used; the method
                // still returns true, so a default is always reported as found.
                value = importAction == null ? default(ImportErrorManagementPolicyOptions) : importAction.ImportErrorManagementPolicy; 
                return true;
            }

            public string[] GetDependencies()
            {
                // No other property names are listed as inputs to this default.
                return EmptyStringArray;
            }
        }
        #endregion
    }
}
