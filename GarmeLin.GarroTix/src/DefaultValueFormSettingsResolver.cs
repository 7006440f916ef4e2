/*
 * Base class for default resolvers that take their value from the knowledge base's GarroTix
 * settings. GetDefaultValue goes from the property bag to the owning pattern instance, loads the
 * settings for that instance's model and asks the subclass's GetValueFromSettings for the value.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
   public abstract class DefaultValueFormSettingsResolver : IDefaultResolver
   {
      #region IDefaultResolver Members

      /// <summary>
      /// Reports a default only when the subclass returns non-null; the direct casts throw
      /// InvalidCastException when the bag is not a PropertyManager owned by pattern instance
      /// element attributes.
      /// </summary>
      public bool GetDefaultValue(IPropertyBag properties, out object value)
      {
         Artech.Packages.Patterns.Objects.PatternInstance instance = ((PatternInstanceElementAttributes)((PropertyManager)properties).Owner).Element.Instance as Artech.Packages.Patterns.Objects.PatternInstance;
         KBModel model = instance.Model;
         GarroTixSettings settings = GarroTixSettings.Get(model);

         value = GetValueFromSettings(settings);
         return value != null;
      }

      public string[] GetDependencies()
      {
         return null;
      }

      internal abstract object GetValueFromSettings(GarroTixSettings settings);

      #endregion
   }
}
