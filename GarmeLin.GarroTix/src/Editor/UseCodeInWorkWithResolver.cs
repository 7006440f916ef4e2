/*
 * Shows the property for any element whose grandparent is named "workWith" or "subWorkWith". It
 * uses UseCodeInReportResolver's ancestry test without its type and name filter.
 */
using Artech.Packages.Patterns.Objects;
using Artech.Common.Properties;

namespace GarmeLin.GarroTix.Editor
{
    internal class UseCodeInWorkWithResolver: IVisibleResolver, IResolver
    {

        #region IResolver Members

        public string[] GetDependencies()
        {
            return null;
        }

        public bool IsVisible(IPropertyBag properties)
        {
            return UseCodeInReportResolver.IsWorkWithOrSubWorkWith(properties);
        }
        #endregion
    }
}
