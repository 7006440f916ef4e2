/*
 * Supplies the default for the allow-user-comments property by reading
 * Transaction.AllowUserComments from the model's GarroTix settings, through the shared
 * DefaultValueFormSettingsResolver path.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
   public class AllowUserCommentsResolver : DefaultValueFormSettingsResolver
   {
      internal override object GetValueFromSettings(GarroTixSettings settings)
      {
         return settings.Transaction.AllowUserComments;
      }
   }
}
