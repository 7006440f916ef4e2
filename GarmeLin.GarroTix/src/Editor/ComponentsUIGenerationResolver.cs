/*
 * Defaults how component UI is generated, taking the value from the model's template settings. A
 * null setting reports no default. The property is visible only when the shared helper reports
 * responsive generation.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
namespace GarmeLin.GarroTix.Editor
{
    internal class ComponentsUIGenerationResolver : IDefaultResolver, IResolver, IVisibleResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            KBObject pattern = (((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternInstance);
            var settings = GarroTixSettings.Get(pattern.Model);
            value = settings.Template.ComponentsUIGeneration;
            return value != null;
        }
        public string[] GetDependencies()
        {
            // No dependencies are declared.
            return new string[] {  };
        }
        public bool IsVisible(IPropertyBag properties)
        {
            return GarmeLin.SELDAZO.Common.Helpers.ResolversHelper.IsGeneratingResponsive(properties);
        }
    }
}
