/*
 * Binds the shared export-to-CSV condition property to GarroTix by overriding ExportToCsvProperty
 * to return the GarroTix ExportToCsvProperty singleton; Instance is created once and shared.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.ExtendProperties;

namespace GarmeLin.GarroTix
{
   public class ExportToCsvConditionProperty : Jalnora.SELDAZO.Common.ExtendProperties.ExportToCsvConditionProperty
   {

      protected ExportToCsvConditionProperty(): base() { }
      public static ExportToCsvConditionProperty Instance { get; } = new ExportToCsvConditionProperty();

      protected override Jalnora.SELDAZO.Common.ExtendProperties.ExportToCsvProperty ExportToCsvProperty { get { return GarroTix.ExportToCsvProperty.Instance; } }
   }
}
