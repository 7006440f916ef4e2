/*
 * Gives a stepper's default minimum from the start of the object's value range. It falls back to
 * "0" when the range is missing, malformed or has no start.
 */
using Artech.Common;
using Artech.Common.Properties;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;

using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.Common.Resolvers
{
    public abstract class AbstractStepperMinValueResolver : AbstractStepperRangeResolver, IDefaultResolver
    {
        /// <summary>
        /// Subclasses name the properties this default depends on.
        /// </summary>
        public abstract string[] GetDependencies();

        /// <summary>
        /// Always reports a value. A valid range with an empty start, such as ":10", yields "0".
        /// </summary>
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            // For "2:8" this is "2"; with no object or no range the base already returns "0",
            // which passes the empty check only if the range is valid.
            string start = GetValueRangeStartValue(properties);
            if (HasValidRange(properties) && !string.IsNullOrEmpty(start))
                value = start;
            else
                value = "0";

            return true;
        }
    }
}
