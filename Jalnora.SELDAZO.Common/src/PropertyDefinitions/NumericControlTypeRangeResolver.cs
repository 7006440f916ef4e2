/*
 * Base for the numeric range resolvers. It reads AttValueRange from the Attribute or Domain that a
 * subclass returns from GetTypedObject, checks it against a start:end pattern, and extracts either
 * bound as text. Subclasses use HasValidRange before trusting the bounds. Visibility depends only
 * on ControlType being one of the controls that support a range.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class NumericControlTypeRangeResolver : IVisibleResolver
	{
		/// <summary>
		/// Both bounds are optional, so "1.5:10" gives start "1.5" and end "10", and ":" alone
		/// matches with both groups empty.
		/// </summary>
		private static readonly Regex validRangeRegex = new("^(?<start>[0-9]+(.[0-9]+)?)?:(?<end>[0-9]+(.[0-9]+)?)?$");
		
		protected abstract KBObject? GetTypedObject(IPropertyBag properties);

		/// <summary>
		/// Returns null when the typed object is neither an Attribute nor a Domain, which includes
		/// a null object.
		/// </summary>
		private string? GetValueRangePropertyValue(IPropertyBag properties)
		{
			if (GetTypedObject(properties) is Attribute attribute && attribute != null)
			{
				return attribute.GetPropertyValue<string>("AttValueRange");
			}
			if (GetTypedObject(properties) is Domain domain && domain != null)
			{
				return domain.GetPropertyValue<string>("AttValueRange");
			}
			return null;
		}

		protected bool HasValidRange(IPropertyBag properties)
		{
			var valueRange = GetValueRangePropertyValue(properties);
			return valueRange != null && validRangeRegex.IsMatch(valueRange);
		}
		
		protected string GetValueRangeStartValue(IPropertyBag properties)
		{
			string? valueRange = GetValueRangePropertyValue(properties);
			// With no range property the start is "0". A range that fails the pattern gives an
			// empty string, because a failed match's group value is empty.
			return valueRange != null ? validRangeRegex.Match(valueRange).Groups["start"].Value : "0";
		}
		
		protected string GetValueRangeEndValue(IPropertyBag properties)
		{
			string? valueRange = GetValueRangePropertyValue(properties);
			// Same rule as the start: "10" with no range property, and an empty string when the
			// pattern doesn't match.
			return valueRange != null ? validRangeRegex.Match(valueRange).Groups["end"].Value : "10";
		}

		protected string GetControlTypePropertyName()
		{
			return "ControlType";
		}
		
		protected LanviRaControlType_Enum GetControlType(IPropertyBag properties)
		{
			return properties.GetPropertyValue<LanviRaControlType_Enum>(GetControlTypePropertyName());
		}

		public virtual string[] GetDependencies()
		{
			return new string[] { GetControlTypePropertyName() };
		}

		public bool IsVisible(IPropertyBag properties)
		{
			// The cast makes the LINQ Contains over IEnumerable apply to the constant collection.
			return ((System.Collections.Generic.IEnumerable<LanviRaControlType_Enum>)NumericControlTypePropertiesConstants.ControlsSupportingRange).Contains(GetControlType(properties));
		}
	}
}
