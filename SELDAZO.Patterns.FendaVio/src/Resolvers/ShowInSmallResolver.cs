/*
 * Defaults showInSmall to true only when both the parent's showInSmall and this element's own
 * showInMedium are true.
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
    public class ShowInSmallResolver : IDefaultResolver
    {
        #region IDefaultResolver Members

        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            PatternInstanceElement element = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element;

            // A root element, or a parent without the property, counts as true, so the result is
            // just showInMedium.
            bool parentShowInSmall = true;
            if (element.Parent != null && element.Parent.Attributes["showInSmall"] != null)
            {
                parentShowInSmall = element.Parent.Attributes.GetPropertyValue<bool>("showInSmall");
            }
            // Example: a parent with false gives false whatever showInMedium is; a parent with
            // true and showInMedium true gives true.
            value =  parentShowInSmall && properties.GetPropertyValue<bool>("showInMedium");

            return true;
        }

        public string[] GetDependencies()
        {
            return null;
        }

        #endregion
    }
}
