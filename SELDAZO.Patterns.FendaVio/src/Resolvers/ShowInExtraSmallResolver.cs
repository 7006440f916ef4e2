/*
 * Defaults showInExtraSmall to true only when both the parent's showInExtraSmall and this
 * element's own showInSmall are true.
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
    public class ShowInExtraSmallResolver : IDefaultResolver
    {
        #region IDefaultResolver Members

        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            PatternInstanceElement element = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element;                  
            // A root element, or a parent without the property, counts as true, so the result is
            // just showInSmall.
            bool parentShowInExtraSmall = true;
            if (element.Parent != null && element.Parent.Attributes["showInExtraSmall"] != null)
            {
                parentShowInExtraSmall = element.Parent.Attributes.GetPropertyValue<bool>("showInExtraSmall");
            }
            // Example: a parent with false gives false whatever showInSmall is; a parent with true
            // and showInSmall true gives true.
            value = parentShowInExtraSmall && properties.GetPropertyValue<bool>("showInSmall");

            return true;
        }

        public string[] GetDependencies()
        {
            return null;
        }

        #endregion
    }
}
