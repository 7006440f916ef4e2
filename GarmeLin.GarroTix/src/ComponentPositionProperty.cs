/*
 * Adapts the shared component position property to GarroTix. One Instance is built when the type
 * is first used, is placed in its own category and gets a visibility rule that depends on the
 * enclosing entity manager element. PropertyDefinition exposes that instance's definition.
 */
using Artech.Common.Properties;
using GarmeLin.SELDAZO.Common.Resolvers;

namespace GarmeLin.GarroTix
{
   public class ComponentPositionProperty : Jalnora.SELDAZO.Common.ComponentPositionProperty
   {
      public static PropDefinition PropertyDefinition
      {
         get
         {
            return Instance.Definition;
         }
      }

      protected ComponentPositionProperty()
         : base()
      {
         this.Category = "item\\Table Element";
         this.VisibleResolver = new LocalVisibleResolver();
      }

      public static ComponentPositionProperty Instance { get; } = new ComponentPositionProperty();

      private class LocalVisibleResolver : IVisibleResolver
      {
         #region IVisibleResolver Members

         /// <summary>
         /// No dependencies are declared, so no other property is named as an input to this
         /// visibility rule.
         /// </summary>
         string[] IResolver.GetDependencies()
         {
            return new string[0];
         }

         /// <summary>
         /// The property is visible only when an entity manager exists, its componentsUIGeneration
         /// attribute is "DefinedInComponents" and the current element is not a direct child of
         /// that manager; a missing manager or any other setting hides it.
         /// </summary>
         bool IVisibleResolver.IsVisible(IPropertyBag properties)
         {
            var currentPatternInstance = Editor.ComponentsResolverBase.GetPatternElement(properties);
            var entityManager = Editor.ComponentsResolverBase.GetEntityManagerElement(currentPatternInstance);

            if (entityManager != null && entityManager.Attributes.GetPropertyValue<string>("componentsUIGeneration") == "DefinedInComponents")
            {
               //The child-most element in which it is defined should be enough
               if (currentPatternInstance.Parent == entityManager) return false;
               return true;
            }
            return false;
         }
         #endregion
      }
   }
}
