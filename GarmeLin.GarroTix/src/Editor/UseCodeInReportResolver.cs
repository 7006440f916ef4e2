/*
 * Shows the property only for elements whose grandparent is named "workWith" or "subWorkWith".
 * Within those, it is shown for entries of type "Sub" and for entries named "Start", "Refresh" or
 * "[MainGrid.Load]". UseCodeInWorkWithResolver reuses the ancestry test.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix.Editor
{
    internal class UseCodeInReportResolver: IVisibleResolver, IResolver
    {

        #region IResolver Members

        public string[] GetDependencies()
        {
            // Lists name and type, the two bag properties IsVisible reads after the ancestry test.
            return new string[]{"name","type"};
        }

        public bool IsVisible(IPropertyBag properties)
        {
            if (!IsWorkWithOrSubWorkWith(properties)) 
            {
                return false;
            }
            // Type "Sub" shows the property whatever the name. ToString on a string returns the
            // same text.
            if (properties.GetPropertyValue<string>("type").ToString() == "Sub")
            {
                return true;
            }

            // Names are matched exactly and case-sensitively, so "refresh" does not count.
            if (properties.GetPropertyValue<string>("name") == "Start" ||
                properties.GetPropertyValue<string>("name") == "Refresh" ||
                properties.GetPropertyValue<string>("name") == "[MainGrid.Load]")
            {
                return true;
            }
            return false;
        }

        internal static bool IsWorkWithOrSubWorkWith(IPropertyBag properties)
        {
            PatternInstanceElementAttributes attributes = (PatternInstanceElementAttributes)((PropertyManager)properties).Owner;
            // Only the grandparent is checked, not any higher ancestor.
            if (attributes.Element.Parent.Parent.Name == "workWith" ||
                attributes.Element.Parent.Parent.Name == "subWorkWith")
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
