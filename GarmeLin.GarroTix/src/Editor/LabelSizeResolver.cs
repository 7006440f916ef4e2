/*
 * Shows the label-size property only when ResolversHelper reports responsive generation for these
 * properties; it declares no dependencies.
 */
using Artech.Common.Properties;
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.GarroTix.Editor
{
    class LabelSizeResolver : IVisibleResolver
    {
        public bool IsVisible(IPropertyBag properties)
        {
            return GarmeLin.SELDAZO.Common.Helpers.ResolversHelper.IsGeneratingResponsive(properties);
        }

        public string[] GetDependencies()
        {
            return null;
        }
    }
}
