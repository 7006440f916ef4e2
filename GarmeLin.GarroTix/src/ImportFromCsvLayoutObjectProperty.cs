/*
 * Binds the shared import-from-CSV layout object property to GarroTix by overriding
 * ImportFromCsvProperty to return the GarroTix ImportFromCsvProperty singleton; Instance is
 * created once and shared.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;

namespace GarmeLin.GarroTix
{
   public class ImportFromCsvLayoutObjectProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvLayoutObjectProperty
   {

      protected ImportFromCsvLayoutObjectProperty(): base() { }
      public static ImportFromCsvLayoutObjectProperty Instance { get; } = new ImportFromCsvLayoutObjectProperty();

      protected override Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvProperty ImportFromCsvProperty { get { return GarroTix.ImportFromCsvProperty.Instance; } }
   }
}
