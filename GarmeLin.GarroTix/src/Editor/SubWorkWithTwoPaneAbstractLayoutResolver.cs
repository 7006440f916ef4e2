/*
 * Supplies the default and the visibility of a layout property on a sub work-with element. The
 * default comes from the model-wide GarroTix settings. The property shows only when the instance
 * uses Responsive Web Design and the element's EditMode is TwoPane, and both attribute names are
 * declared as dependencies.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.GarroTix.Editor
{
    internal class SubWorkWithTwoPaneAbstractLayoutResolver : IDefaultResolver, IVisibleResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            GarroTixSettings settings = GarroTixSettings.Get(((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance.Model);
            WebPanel webPanelLayout =  settings.Layout.ResponsiveSubWorkWithTwoPaneLayout;

            // Wraps the configured web panel's key in a reference; with no layout set, the value
            // is null and returning false reports that no default exists.
            value = webPanelLayout != null ? new KBObjectReference(webPanelLayout.Key) : null;
            return value != null;

        }

        public bool IsVisible(IPropertyBag properties)
        {
            PatternInstanceElement element = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element;
            // The form defaults come from the instance root, while EditMode comes from this
            // element.
            return element.Instance.PatternPart.RootElement.Attributes["webFormDefaults"].ToString() == "Responsive Web Design" &&
                    element.Attributes["EditMode"].ToString() == "TwoPane"; 
        }

        public string[] GetDependencies()
        {
            return new string[] { "webFormDefaults", "EditMode"};
        }
    }
}
