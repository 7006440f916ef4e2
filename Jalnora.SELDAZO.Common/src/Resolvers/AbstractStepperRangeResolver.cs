/*
 * Parses a start:end value range, read from the "AttValueRange" property of the Attribute or
 * Domain that a subclass supplies, for the stepper min and max resolvers. A shared static regex
 * checks the shape and captures an optional numeric start and end. The helpers give validity and
 * each end, with "0" and "10" as fallbacks when there is no range at all.
 */
using System.Text.RegularExpressions;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Common.Resolvers
{
    public abstract class AbstractStepperRangeResolver
    {
        /// <summary>
        /// Both sides are optional, so ":" alone matches with empty captures; "2.5:10" gives start
        /// "2.5" and end "10".
        /// </summary>
        private static readonly Regex validRangeRegex = 
            new Regex(@"^(?<start>[0-9]+(.[0-9]+)?)?:(?<end>[0-9]+(.[0-9]+)?)?$");

        protected abstract KBObject GetTypedObject(IPropertyBag properties);

        private string GetValueRangePropertyValue(IPropertyBag properties)
        {
            KBObject currentObject = GetTypedObject(properties);
            if (currentObject == null)
                return null;

            // Only Attribute and Domain carry the range; any other object type gives null.
            if (currentObject is Attribute)
                return ((Attribute)currentObject).GetPropertyValue<string>("AttValueRange");
            else if (currentObject is Domain)
                return ((Domain)currentObject).GetPropertyValue<string>("AttValueRange");

            return null;
        }

        protected bool HasValidRange(IPropertyBag properties)
        {
            // The range is read twice, so GetTypedObject runs twice per call.
            return (GetValueRangePropertyValue(properties) != null) 
                    && validRangeRegex.IsMatch(GetValueRangePropertyValue(properties));
        }

        protected string GetValueRangeStartValue(IPropertyBag properties)
        {
            var propertyValue = GetValueRangePropertyValue(properties);
            // A non-matching string gives an empty group value, not "0", so callers pair this with
            // HasValidRange.
            if (propertyValue != null)
                return validRangeRegex.Match(propertyValue).Groups["start"].Value;
            
            return "0";
        }

        protected string GetValueRangeEndValue(IPropertyBag properties)
        {
            var propertyValue = GetValueRangePropertyValue(properties);
            // Same as the start: a non-matching range gives an empty end rather than "10".
            if (propertyValue != null)
                return validRangeRegex.Match(propertyValue).Groups["end"].Value;
            
            return "10";
        }
    }
}
