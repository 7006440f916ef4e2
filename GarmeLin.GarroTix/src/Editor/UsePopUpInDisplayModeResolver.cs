/*
 * Shows the pop-up-in-display-mode property only when the parent element's EDIT_MODE attribute
 * reads exactly "PopUp".
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
	public class UsePopUpInDisplayModeResolver : IVisibleResolver
    {
        #region IResolver Members

        public string[] GetDependencies()
        {
            return new string[] { PropertiesNames.EDIT_MODE };
        }

        public bool IsVisible(IPropertyBag properties)
        {
            PatternInstanceElementAttributes currentPatternInstanceElementAttributes = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
            // The parent attribute's ToString result is compared as an exact, case-sensitive
            // string.
            return currentPatternInstanceElementAttributes.Element.Parent.Attributes[PropertiesNames.EDIT_MODE].ToString() == "PopUp";
        }

        #endregion
    }
}
