/*
 * Supplies the default minimum for a numeric control. It uses the start of a valid attribute or
 * domain value range, or "0" when there is no valid range or the start is empty, as in ":20".
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class NumericControlTypeMinResolver : NumericControlTypeRangeResolver, IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object? value)
		{
			if (HasValidRange(properties) && !string.IsNullOrEmpty(GetValueRangeStartValue(properties)?.ToString()))
			{
				value = GetValueRangeStartValue(properties);
			}
			else
			{
				value = "0"; //Default min = 0, if not specific range found
			}
			return true;
		}
	}
}
