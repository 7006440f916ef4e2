/*
 * Gives the generate-prompt-rules property its default from Transaction.GeneratePromptRules in the
 * model's GarroTix settings, reached through the pattern instance that owns the property bag. A
 * default is reported only when that setting is non-null. It follows the same path as
 * DefaultValueFormSettingsResolver without deriving from it.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;

namespace GarmeLin.GarroTix
{
   class GeneratePromptRulesResolver : IDefaultResolver
   {
      #region IDefaultResolver Members

      public bool GetDefaultValue(IPropertyBag properties, out object value)
      {
         Artech.Packages.Patterns.Objects.PatternInstance instance = ((PatternInstanceElementAttributes)((PropertyManager)properties).Owner).Element.Instance as Artech.Packages.Patterns.Objects.PatternInstance;
         KBModel model = (instance).Model;
         GarroTixSettings settings = GarroTixSettings.Get(model);
         value = settings.Transaction.GeneratePromptRules;

         return value != null;
      }

      public string[] GetDependencies()
      {
         return new string[0];
      }

      #endregion
   }
}
