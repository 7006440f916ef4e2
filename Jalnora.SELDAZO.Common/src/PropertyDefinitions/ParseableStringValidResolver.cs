/*
 * Accepts a value only if it is a string that NumericHelper treats as numeric with decimals. It
 * declares no dependencies.
 */
using Artech.Common.Properties;
using LanviRa.Utils.Helpers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	internal class ParseableStringValidResolver : IValidResolver
	{
		public string[] GetDependencies()
		{
			return new string[0];
		}

		public bool IsValid(IPropertyBag propertyBag, object value)
		{
			// A non-string value reaches the helper as null.
			return NumericHelper.IsNumericWithDecimals(value as string);
		}
	}
}
