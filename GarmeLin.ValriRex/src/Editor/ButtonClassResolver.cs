/*
 * Supplies a property's default by walking from the property bag's owner to its pattern instance
 * and reading the button entry of the transaction theme in that model's ValriRexSettings. It
 * reports success only when that entry is non-null.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.ValriRex.Editor
{
    public class ButtonClassResolver : IDefaultResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
			PatternInstance instance = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternInstance;
			value = ValriRexSettings.Get(instance.Model).Theme.Transaction.Button;
			return value != null;
        }

        public string[] GetDependencies()
        {
            return null;
        }
    }
}
