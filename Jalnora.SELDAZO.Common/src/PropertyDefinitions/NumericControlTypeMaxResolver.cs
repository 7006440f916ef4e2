/*
 * Supplies the default maximum for a numeric control. It uses the end of the attribute's or
 * domain's value range when that range is valid and has an end, and "10" otherwise.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class NumericControlTypeMaxResolver : NumericControlTypeRangeResolver, IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object? value)
		{
			if (HasValidRange(properties))
			{
				object? end = GetValueRangeEndValue(properties);
				// A range such as "5:" matches the pattern but has an empty end group, so it falls
				// back to "10".
				value = string.IsNullOrEmpty(end?.ToString()) ? "10" : end;
			}
			else
			{
				value = "10"; //Default max = 10, if not specific range found
			}
			return true;
		}
	}
}
