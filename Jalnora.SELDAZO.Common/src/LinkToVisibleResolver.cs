/*
 * Hides a property when the AutoLink property holds exactly the string True, and shows it
 * otherwise.
 */
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common
{
    public class LinkToVisibleResolver : IVisibleResolver
    {
        public string[] GetDependencies()
        {
            return new string[] { "AutoLink" };
        }

        public bool IsVisible(IPropertyBag properties)
        {
            // The comparison is case-sensitive, so null, true in lower case or False all leave the
            // property visible.
            if ((string)properties.GetPropertyValue("AutoLink") == "True")
            {
                return false;
            }
            return true;
        }
    }
}
