/*
 * Maps between display names and values over a fixed item list supplied at construction. GetValues
 * returns that list unchanged for any bag. A lookup that finds no match returns its own input, so
 * typed-in entries survive a round trip.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.ObjectDesigner.Resolvers
{
	public class ValuesResolver : IValuesResolver
	{
		readonly IEnumerable<ValuesItem> _values;
		readonly bool _isExclusive;

		public ValuesResolver(IEnumerable<ValuesItem> values, bool isExclusive)
		{
			_values = values;
			_isExclusive = isExclusive;
		}

		public string GetNameFromValue(object value)
		{
			if (value != null)
			{
				// Equals compares by value, so a boxed value equal to an item's value matches
				// even when it is not the same instance.
				IEnumerable<ValuesItem> result = _values.Where(v => object.Equals(v.Value, value));
				if (result != null && result.Any())
					return result.First().Name;
				return value.ToString();
			}
			return null;
		}

		public bool GetNonExclusiveValuesSupported() { return !_isExclusive; }

		public object GetValueFromName(string name)
		{
			// The lookup tries an exact, case-sensitive name first and then each value's text.
			// With the item ("Yes", 1), both "Yes" and "1" return 1, while "Maybe" returns
			// "Maybe".
			IEnumerable<ValuesItem> result = _values.Where(v => v.Name == name);
			if (result != null && result.Any())
				return result.First().Value;

			result = _values.Where(v => v.Value.ToString() == name);
			if (result != null && result.Any())
				return result.First().Value;

			return name;
		}

		public IEnumerable<ValuesItem> GetValues(IPropertyBag props)
		{
			return _values;
		}

	}
}
