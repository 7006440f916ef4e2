/*
 * Binds the shared import error management policy property to GarroTix by overriding
 * ImportFromCsvProperty to return the GarroTix ImportFromCsvProperty singleton; Instance is
 * created once and shared.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions;

namespace GarmeLin.GarroTix
{
   public class ImportErrorManagementPolicyProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ImportErrorManagementPolicyProperty
   {
      public ImportErrorManagementPolicyProperty() : base() { }
      public static ImportErrorManagementPolicyProperty Instance { get; } = new ImportErrorManagementPolicyProperty();

      protected override Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvProperty ImportFromCsvProperty { get { return GarroTix.ImportFromCsvProperty.Instance; } }

   }
}
