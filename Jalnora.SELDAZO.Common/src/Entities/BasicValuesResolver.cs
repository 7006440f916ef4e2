/*
 * Offers a fixed list of string choices given at construction, where each choice's name and value
 * are the same string, so converting between them is an identity cast.
 */
using System.Collections.Generic;
using Artech.Architecture.BL.Framework;
using Artech.Common.Properties;
using Artech.Common.Collections;

namespace Jalnora.SELDAZO.Common.Entities
{
	public class BasicValuesResolver : IValuesResolver
	{
		private readonly string[] _elements;

		public BasicValuesResolver(params string[] elements)
		{
			_elements = elements;
		}

		public string GetNameFromValue(object value)
		{
			return (string)value;
		}

		public bool GetNonExclusiveValuesSupported()
		{
			return false;
		}

		public object GetValueFromName(string name)
		{
			return name;
		}

		public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
		{
			BaseCollection<ValuesItem> aux = new BaseCollection<ValuesItem>();
			// Builds a new collection on each call, with one item per element in constructor
			// order; duplicates are kept, and no elements gives an empty list.
			foreach (string el in _elements)
			{
				aux.Add(new ValuesItem(el, el));
			}
			return aux;
		}
	}
}
