/*
 * Gives the default update edit mode from the model's GarroTixSettings standard actions. The
 * property is shown when the element's Update flag is set, its entityManager ancestor has
 * componentsUIGeneration "DefinedInComponents", and its grandparent's componentDistribution is not
 * "LinkList".
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;

namespace GarmeLin.GarroTix.Editor
{
    internal sealed class TabularEditModeUpdateResolver : TabularEditModeResolverBase, IDefaultResolver, IResolver, IVisibleResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            KBModel model = ResolverHelper.GetModel(properties);
            GarroTixSettings settings = GarroTixSettings.Get(model);
            // Taken from settings unchanged; the method reports a default on every call.
            value = settings.StandardActions.EntityManagerDefaultEditModeUpdate;
            return true;
        }

        public string[] GetDependencies()
        {
            return new string[0];
        }

        public bool IsVisible(IPropertyBag properties)
        {
            var element = GetPatternElement(properties);
            // Passing element.Parent makes the ancestor search start at the grandparent.
            var entityManagerElement = GetEntityManagerElement(element.Parent);
            // Short-circuit evaluation means the ancestor and grandparent attributes are read only
            // when Update is true.
            return
                element.Attributes.GetPropertyValue<bool>("Update") &&
                entityManagerElement.Attributes.GetPropertyValue<string>("componentsUIGeneration") == "DefinedInComponents" &&
                element.Parent.Parent.Attributes.GetPropertyValue<string>("componentDistribution") != "LinkList";
        }
    }
}
