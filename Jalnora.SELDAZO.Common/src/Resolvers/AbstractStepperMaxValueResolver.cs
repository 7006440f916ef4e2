/*
 * Gives a stepper's default maximum from the end of the object's value range. It falls back to
 * "10" when the range is missing, malformed or has no end.
 */
using Artech.Common;
using Artech.Common.Properties;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;

using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.Common.Resolvers
{
    public abstract class AbstractStepperMaxValueResolver : AbstractStepperRangeResolver, IDefaultResolver
    {
        /// <summary>
        /// Subclasses name the properties this default depends on.
        /// </summary>
        public abstract string[] GetDependencies();

        /// <summary>
        /// Always reports a value. A valid range with no end, such as "3:", yields "10".
        /// </summary>
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            // For "1:5" this is "5"; a non-matching string like "abc" gives an empty end and fails
            // HasValidRange, so "10" is used.
            string end = GetValueRangeEndValue(properties);
            if (HasValidRange(properties) && !string.IsNullOrEmpty(end))
                value = end;
            else
                value = "10";

            return true;
        }
    }
}
