/*
 * Gives each action element a default alternate-text message key, chosen by the element's name as
 * read through the property manager's owning attributes.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.RaltaVio.Editor
{
    /// <summary>
    /// Maps the action element name to its alternate-text message. Unknown names still resolve, to
    /// null.
    /// </summary>
    internal class AlternateTextResolver : IDefaultResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            // Throws if the bag is not a PropertyManager owned by element attributes.
            string elementName = (((properties) as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Name;
            value = null;

            // Comparison is exact and case-sensitive, so "insert" falls through to null.
            if (elementName == "Insert")
                value = "K2BT_InsertAction";
            else if (elementName == "Refresh")
                value = "K2BT_RefreshAction";
            else if (elementName == "Cancel")
                value = "K2BT_CancelAction";
            else
                value = null;
            return true;
        }

        public string[] GetDependencies()
        {
            return null;
        }

    }
}
