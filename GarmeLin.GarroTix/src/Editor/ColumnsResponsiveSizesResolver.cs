/*
 * Shows a property only for pattern instances whose form defaults are Responsive Web Design.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
    internal class ColumnsResponsiveSizesResolver: IVisibleResolver
    {
        public bool IsVisible(IPropertyBag properties)
        {
            // Reads the instance's root element, so the edited element's own attributes play no
            // part.
            return ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design";
        }

        public string[] GetDependencies()
        {
            return null;
        }
    }
}
