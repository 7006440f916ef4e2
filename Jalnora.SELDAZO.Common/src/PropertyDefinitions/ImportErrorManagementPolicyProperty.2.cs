/*
 * Supplies the import error management policy default from a model-wide setting. It reads the
 * policy of the standard CSV import action found through GlobalSettings for the bag's model.
 */
using Jalnora.Common.Properties;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public abstract class ImportErrorManagementPolicyProperty : Property<ImportErrorManagementPolicyOptions>
    {
        private class MyDefaultResolver : IDefaultResolver
        {
            /// <summary>
            /// Uses the policy of the model's standard CSV import action; with no such action the
            /// default is StopOnError.
            /// </summary>
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                var model = ResolverHelper.GetModel(properties);
                object importFromCsvAI = Jalnora.SELDAZO.Common.Entities.GlobalSettings.GetImportFromCsvStandardAction(model);
                // The action is held as object and cast to IImportAction. A non-null result that
                // does not implement that interface throws InvalidCastException here.
                value = importFromCsvAI == null ? ImportErrorManagementPolicyOptions.StopOnError : ((IImportAction)importFromCsvAI).ImportErrorManagementPolicy;
                return true;
            }

            public string[] GetDependencies()
            {
                // The default comes from the model, not from sibling property values.
                return EmptyStringArray;
            }
        }
    }
}
