/*
 * Declares the boolean property "idIsDynTrn" as a singleton, reusing the transaction's "is
 * dynamic" display name.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class IsDynamicTransactionProperty: Property<bool> {
        public static readonly IsDynamicTransactionProperty Instance = new IsDynamicTransactionProperty();
        private IsDynamicTransactionProperty() : base("idIsDynTrn", TRN.IsDynamicTransaction_DisplayName) { }
    }
}
