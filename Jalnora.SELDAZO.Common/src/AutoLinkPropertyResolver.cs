/*
 * Supplies the fixed choice list for the AutoLink string property: two items, "True" and "False".
 * Each value serves as its own display name in both directions, and the list reports that
 * non-exclusive values are supported.
 */
using Artech.Common.Properties;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Common
{	
	public class AutoLinkPropertyResolver : IValuesResolver
	{
		public string GetNameFromValue(object value)
		{
			return (string)value;
		}

		public bool GetNonExclusiveValuesSupported()
		{
			return true;
		}

		public object GetValueFromName(string name)
		{
			return name;
		}

		public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
		{
			List<ValuesItem> lst = new List<ValuesItem>();

			string trueValue = "True";
			string falseValue = "False";
			lst.Add(new ValuesItem(trueValue, "True"));
			lst.Add(new ValuesItem(falseValue, "False"));

			return lst;
		}
	}
}
