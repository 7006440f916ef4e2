/*
 * Derives the range-bound variable names for a filter name, and splits a semicolon-separated
 * conditions string into trimmed, non-empty entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.Common.Helpers
{
	public static class Conditions
	{
		public static string GetFromVariable(string filterName)
		{
			return filterName + "_From";
		}
		
		public static string GetToVariable(string filterName)
		{
			return filterName + "_To";
		}

		public static IEnumerable<string> GetConditionList(string conditions)
		{
			if (conditions == null)
				return Enumerable.Empty<string>();

			// For example "a; ;b;" yields "a" and "b", because whitespace-only pieces become empty
			// after trimming and the second Where drops them.
			return conditions.Split(new char[] { ';' })
				.Where(s => !string.IsNullOrEmpty(s))
				.Select(s => s.Trim())
				.Where(s => !string.IsNullOrEmpty(s));
		}
	}
}
