/*
 * Derives the default large-screen visibility of a menu element solely from the medium flag stored
 * on its parent element; the element's own screen flags are not consulted.
 */
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Services;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
namespace SELDAZO.Patterns.FendaVio.Resolvers
{
    /// <summary>
    /// Only inheritance applies here. The large value follows the parent's showInMedium value, not
    /// showInLarge, and defaults to true.
    /// </summary>
    public class ShowInLargeResolver : IDefaultResolver
    {
        #region IDefaultResolver Members

        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            PatternInstanceElement element = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element;
            // Starts at true so root elements and parents without the attribute yield shown.
            bool parentShowInMedium = true;
            if (element.Parent != null && element.Parent.Attributes["showInMedium"] != null)
            {
                parentShowInMedium = element.Parent.Attributes.GetPropertyValue<bool>("showInMedium");
            }
            // Example: parent showInMedium false gives false even when the parent shows on large
            // screens; parent showInMedium true gives true.
            value = parentShowInMedium;
            return true;
        }

        public string[] GetDependencies()
        {
            return null;
        }

        #endregion
    }
}
