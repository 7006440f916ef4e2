/*
 * Declares the dynamic transaction "used to" enum property "idDynTrnExecTime" as a singleton,
 * marked as a decorated enum.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class DynamicTransactionUsedToProperty : Property<TRN.UsedTo_Enum>
    {
        public static readonly DynamicTransactionUsedToProperty Instance = new DynamicTransactionUsedToProperty();

        private DynamicTransactionUsedToProperty() : base("idDynTrnExecTime", TRN.UsedTo_DisplayName)
        {
            this.IsDecoratedEnum = true;
        }
    }
}
