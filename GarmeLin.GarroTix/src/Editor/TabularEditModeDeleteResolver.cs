/*
 * Gives the default delete edit mode from the standard actions in the model's GarroTixSettings.
 * The property is shown when the element's Delete flag is set, its entityManager ancestor has
 * componentsUIGeneration "DefinedInComponents", and its grandparent's componentDistribution is not
 * "LinkList".
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;

namespace GarmeLin.GarroTix.Editor
{
    internal sealed class TabularEditModeDeleteResolver : TabularEditModeResolverBase, IDefaultResolver, IResolver, IVisibleResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            KBModel model = ResolverHelper.GetModel(properties);
            GarroTixSettings settings = GarroTixSettings.Get(model);
            // The default is taken from settings as is, and a default is reported on every call.
            value = settings.StandardActions.EntityManagerDefaultEditModeDelete;
            return true;
        }

        public string[] GetDependencies()
        {
            return new string[0];
        }

        public bool IsVisible(IPropertyBag properties)
        {
            var element = GetPatternElement(properties);
            // GetEntityManagerElement starts one level above its argument, so the search begins at
            // the element's grandparent.
            var entityManagerElement = GetEntityManagerElement(element.Parent);
            // && stops at the first false, so ancestor attributes are read only when Delete is
            // true.
            return
                element.Attributes.GetPropertyValue<bool>("Delete") &&
                entityManagerElement.Attributes.GetPropertyValue<string>("componentsUIGeneration") == "DefinedInComponents" &&
                element.Parent.Parent.Attributes.GetPropertyValue<string>("componentDistribution") != "LinkList";
        }
    }
}
