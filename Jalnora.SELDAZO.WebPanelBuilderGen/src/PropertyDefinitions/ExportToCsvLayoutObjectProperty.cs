/*
 * Ties the shared export-to-CSV layout object property to this generator's ExportToCsvProperty
 * singleton and exposes one static Instance, so the base class reads the export flag from this
 * generator's definition.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.ExtendProperties;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class ExportToCsvLayoutObjectProperty : Jalnora.SELDAZO.Common.ExtendProperties.ExportToCsvLayoutObjectProperty
    {
        public static ExportToCsvLayoutObjectProperty Instance { get; } = new ExportToCsvLayoutObjectProperty();
        protected ExportToCsvLayoutObjectProperty() : base()
        {
        }

        protected override Jalnora.SELDAZO.Common.ExtendProperties.ExportToCsvProperty ExportToCsvProperty => PropertyDefinitions.ExportToCsvProperty.Instance;
    }
}
