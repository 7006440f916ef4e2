using System.Text.RegularExpressions;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Accepts an empty size or a number with an optional unit, e.g. "100", "100%", "250px",
	/// "1.5em".
	/// </summary>
	internal class MeasureValidResolver : IValidResolver
	{
		static readonly Regex MeasureRegex = new Regex(@"^\s*\d+(\.\d+)?\s*(px|%|em|rem|pt|dip)?\s*$", RegexOptions.IgnoreCase);

		public string[] GetDependencies()
		{
			return new string[0];
		}

		public bool IsValid(IPropertyBag propertyBag, object value)
		{
			string measure = value as string;
			return string.IsNullOrEmpty(measure) || MeasureRegex.IsMatch(measure);
		}
	}
}
