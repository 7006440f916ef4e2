/*
 * Derives an element's default medium-screen visibility by combining a flag inherited from its
 * parent with the element's own large-screen value; the small and extra-small resolvers repeat
 * this step down the chain.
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
    /// The medium value needs the parent's medium value and the item's own large value. The top
    /// level defaults to shown.
    /// </summary>
    public class ShowInMediumResolver : IDefaultResolver
    {
        #region IDefaultResolver Members

        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            PatternInstanceElement element = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element;


            // True stands for a root element or a parent without the attribute.
            bool parentShowInMedium = true;
            if (element.Parent != null && element.Parent.Attributes["showInMedium"] != null)
            {
                parentShowInMedium = element.Parent.Attributes.GetPropertyValue<bool>("showInMedium");
            }
            // Example: parent true with showInLarge false gives false; no parent with showInLarge
            // true gives true.
            value = parentShowInMedium && properties.GetPropertyValue<bool>("showInLarge");
            return true;
        }

        public string[] GetDependencies()
        {
            return null;
        }

        #endregion
    }
}
