/*
 * Supplies the default components distribution and decides whether it is visible. An element
 * directly under an entity manager takes its default from the model's template settings, and any
 * other element defaults to cards. The property is visible when there is no entity manager, or
 * when the entity manager defines its UI in components.
 */
using Artech.Common.Properties;
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.GarroTix.Editor
{
	public class ComponentDistributionResolver : ComponentsResolverBase, IDefaultResolver, IVisibleResolver
  {
    public bool GetDefaultValue(IPropertyBag properties, out object value)
    {
      var element = GetPatternElement(properties);
      // Only a parent named as an entity manager reads the model-wide setting, so nested groups
      // get cards.
      if (element.Parent.Name == ElementTypes.EntityManager)
      {
        var settings = GarroTixSettings.Get(element.Instance.Model);
        value = settings.Template.ComponentsDistributionDefault;
      }
      else
      {
        value = ComponentsDistribution.Cards;
      }
      return true;
    }

    public bool IsVisible(IPropertyBag properties)
    {
      var entityManagerElement = GetEntityManagerElement(GetPatternElement(properties));
      return entityManagerElement == null || entityManagerElement.Attributes.GetPropertyValue<string>(PropertiesNames.COMPONENTS_UI_GENERATION) == UIGeneration.DefinedInComponents;
    }

    public string[] GetDependencies()
    {
      // No dependencies are declared.
      return new string[] { };
    }
  }
}
