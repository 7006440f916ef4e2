/*
 * Ties the shared export-to-CSV condition property to this generator's ExportToCsvProperty
 * singleton and exposes one static Instance.
 */
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.ExtendProperties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class ExportToCsvConditionProperty : Jalnora.SELDAZO.Common.ExtendProperties.ExportToCsvConditionProperty
    {
        public static ExportToCsvConditionProperty Instance { get; } = new ExportToCsvConditionProperty();
        protected ExportToCsvConditionProperty() : base()
        {
        }

        /// <summary>
        /// The base class reads the export flag through this override.
        /// </summary>
        protected override Jalnora.SELDAZO.Common.ExtendProperties.ExportToCsvProperty ExportToCsvProperty => PropertyDefinitions.ExportToCsvProperty.Instance;
    }
}
