/*
 * Shows the property only when the pattern instance's root element has webFormDefaults equal to
 * "Previous versions compatible", the value WebFormDefaultsResolver picks for non-responsive
 * models.
 */
using System;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
    internal class TabsFiltersRenderResolver : IVisibleResolver, IResolver
    {
        #region IVisibleResolver Members

        public bool IsVisible(IPropertyBag properties)
        {
            string coreDefaults = ((((properties as PropertyManager).Owner) as PatternInstanceElementAttributes).Element.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults"));
            // String.Equals compares ordinally and case-sensitively, and null never matches, so a
            // missing setting hides the property.
            return String.Equals(coreDefaults, "Previous versions compatible");
        }

        #endregion

        #region IResolver Members

        public string[] GetDependencies()
        {
            return null;
        }

        #endregion
    }
}
