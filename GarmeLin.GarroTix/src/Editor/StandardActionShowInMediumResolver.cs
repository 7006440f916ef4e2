/*
 * Defaults the show-in-medium flag to true for every action element, without looking at the
 * element, the model or the properties, and always reports success.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
    public class StandardActionShowInMediumResolver : IDefaultResolver
    {
        #region IDefaultResolver Members

        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            value = true;
            return true;
        }

        public string[] GetDependencies()
        {
            return null;
        }

        #endregion
    }
}
