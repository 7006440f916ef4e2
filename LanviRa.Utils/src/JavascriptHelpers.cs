/*
 * Formats values as text fragments for generated JavaScript and HTML markup.
 */
namespace LanviRa.Utils
{
	using System;
	using System.Web;

	public static class JavascriptHelpers
	{
		/// <summary>
		/// bool.ToString gives "True" or "False", which is lowered here to the JavaScript literals.
		/// </summary>
		public static string ToBoolean(bool value)
		{
			return value.ToString().ToLower();
		}

		public static string SelectedItem(string itemValue, string selectedValue)
		{
			if (itemValue != selectedValue)
				return string.Empty;

			return "selected=\"true\"";
		}

		/// <summary>
		/// Encodes the value and wraps it in single quotes, making a JavaScript string literal.
		/// </summary>
		public static string DelimitString(string value)
		{
			return "'" + EscapeString(value) + "'";
		}

		public static string EscapeString(string value)
		{
			return HttpUtility.JavaScriptStringEncode(value);
		}

		public static class Gemini
		{
			public static string SetCheckboxValue(bool value)
			{
				if (value == false)
					return string.Empty;
				return " on=\"\"";
			}
		}

	}
}
