/*
 * Specializes the shared activity log class property for pattern-generated objects, whose default
 * comes from the object that owns the pattern instance. The resolver finds the object behind the
 * property bag. If that object is a pattern instance, the resolver moves to its parent object and
 * reads the shared activity log class value there. If that value is null, the resolver falls back
 * to the default of ActivityLogProperty.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils;

namespace GarmeLin.GarroTix
{
   public class PatternObjectActivityLogClassProperty : Jalnora.SELDAZO.Common.ActivityLogClassProperty
   {
      public static PropDefinition PropertyDefinition
      {
         get
         {
            return Instance.Definition;
         }
      }

      protected PatternObjectActivityLogClassProperty()
         : base()
      {
         this.DefaultResolver = new DefaultResolverClass();
      }
      public new static PatternObjectActivityLogClassProperty Instance { get; } = new PatternObjectActivityLogClassProperty();

      private class DefaultResolverClass : IDefaultResolver
      {
         #region IDefaultResolver members
         /// <summary>
         /// Reuses the dependency list of the shared ActivityLogClassProperty, so this default
         /// depends on the same inputs.
         /// </summary>
         String[] IResolver.GetDependencies()
         {
            return Jalnora.SELDAZO.Common.ActivityLogClassProperty.dependencies;
         }
         Boolean IDefaultResolver.GetDefaultValue(IPropertyBag properties, out Object value)
         {
            bool result = true;
            value = null;
            KBObject propertyObject = ResolverHelper.GetObject(properties);
            if (propertyObject is PatternInstance)
            {
               // A pattern instance takes the setting of the object it was generated for; any
               // other object is read directly.
               propertyObject = ((PatternInstance)propertyObject).Parent;
            }
            value = Jalnora.SELDAZO.Common.ActivityLogClassProperty.Instance.GetValue(propertyObject);
            if (value == null)
            {
               // Only on this fallback can the result be false; a non-null value from the parent
               // returns true.
               result = ActivityLogProperty.Instance.DefaultResolver.GetDefaultValue(properties, out value);
            }
            return result;
         }
         #endregion
      }
   }
}
