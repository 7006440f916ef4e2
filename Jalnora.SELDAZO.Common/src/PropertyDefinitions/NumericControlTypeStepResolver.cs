/*
 * Supplies a fixed default step of "1" for numeric range controls, whatever the value range is.
 * Visibility and dependencies come from the range base.
 */
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public abstract class NumericControlTypeStepResolver : NumericControlTypeRangeResolver, IDefaultResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object? value)
        {
            // Default step = 1
            value = "1";

            return true;
        }
    }
}
