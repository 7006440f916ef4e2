/*
 * Binds the shared export-to-CSV layout object property to GarroTix by overriding
 * ExportToCsvProperty to return the GarroTix ExportToCsvProperty singleton; Instance is created
 * once and shared.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.ExtendProperties;

namespace GarmeLin.GarroTix
{
   public class ExportToCsvLayoutObjectProperty : Jalnora.SELDAZO.Common.ExtendProperties.ExportToCsvLayoutObjectProperty
   {

      protected ExportToCsvLayoutObjectProperty(): base() { }
      public static ExportToCsvLayoutObjectProperty Instance { get; } = new ExportToCsvLayoutObjectProperty();

      protected override Jalnora.SELDAZO.Common.ExtendProperties.ExportToCsvProperty ExportToCsvProperty { get { return GarroTix.ExportToCsvProperty.Instance; } }
   }
}
