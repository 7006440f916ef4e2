/*
 * Gives the default insert edit mode from the model's GarroTixSettings standard actions. The
 * property is shown for elements directly under a "general" element whose entityManager ancestor
 * generates "DefinedInComponents" UI and whose grandparent is not distributed as "LinkList".
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;

namespace GarmeLin.GarroTix.Editor
{
    internal sealed class TabularEditModeInsertResolver : TabularEditModeResolverBase, IDefaultResolver, IResolver, IVisibleResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            KBModel model = ResolverHelper.GetModel(properties);
            GarroTixSettings settings = GarroTixSettings.Get(model);
            value = settings.StandardActions.EntityManagerDefaultEditModeInsert;
            return true;
        }

        public string[] GetDependencies()
        {
            return new string[0];
        }

        public bool IsVisible(IPropertyBag properties)
        {
            var element = GetPatternElement(properties);
            var parentElement = element.Parent;
            // The search starts at the grandparent, because the helper skips its argument.
            var entityManagerElement = GetEntityManagerElement(parentElement);
            // Unlike the delete and update resolvers, no Insert flag is read. Instead, the parent
            // must be named "general", compared case-sensitively.
            return parentElement.Name == "general" &&
                   entityManagerElement.Attributes.GetPropertyValue<string>("componentsUIGeneration") == "DefinedInComponents" &&
                   element.Parent.Parent.Attributes.GetPropertyValue<string>("componentDistribution") != "LinkList";
        }
    }
}
