using System;
using System.Text;

namespace Jalnora.SELDAZO.Common
{
	public static class StringHelper
	{
		public static string RepeatString(string str, int n)
		{
			// Zero returns empty and negative counts throw; a null str appends nothing.
			if (n == 0)
				return String.Empty;
			else if (n < 0)
				throw new IndexOutOfRangeException();
			else
			{
				StringBuilder r = new StringBuilder();
				while (n > 0)
				{
					r.Append(str);
					n--;
				}
				return r.ToString();
			}
		}

		/// <summary>
		/// Escape quote marks from specified text and surround it with new quote marks
		/// </summary>
		/// <param name="text">Text to dalimit</param>
		/// <returns>Dalimited text</returns>
		public static string DelimitText(string text)
		{
			// Each embedded quote becomes a concatenated quote character, so a"b yields "a" + '"'
			// + "b"; null yields an empty quoted literal.
			return text == null ? "\"\"" : "\"" + string.Join("\" + '\"' + \"", text.Split('"')) + "\"";
		}
	}
}
