/*
 * String property for control names, validated by ControlNameValidResolver, which accepts only
 * identifiers that start with an ASCII letter followed by letters, digits or underscores.
 */
using System.Text.RegularExpressions;
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class ControlNameProperty : Property<string>
	{
		/// <summary>
		/// The property name.
		/// </summary>
		public const string Name = "ControlName";
		public static readonly ControlNameValidResolver ControlNameValidResolver = new ControlNameValidResolver();

		/// <summary>
		/// Constructor.
		/// </summary>
		public ControlNameProperty()
			: this("ControlName", "Control Name")
		{
		}

		public ControlNameProperty(string Name, string Description)
			: base(Name, Description)
		{
			// Name cannot start with a number since it's not valid in javascript
			ValidResolver = new ControlNameValidResolver();
		}

	}
	public class ControlNameValidResolver : IValidResolver
	{
		/// <summary>
		/// For example, "Grid1_a" matches, while "1Grid", "my-grid" and "" do not.
		/// </summary>
		static readonly Regex ValidInternalNameRegexp = new Regex("^[A-Za-z][A-Za-z0-9_]*$");

		public string[] GetDependencies() {
			return null;
		}
		public virtual bool IsValid(IPropertyBag propertyBag, object value)
		{
			var objVal = value as string;
			// Null or non-string values are invalid.
			return objVal != null && IsValid(objVal);
		}

		/// <summary>
		/// Static check also reused by subclasses; the value must be non-null, since Regex.IsMatch
		/// throws on null.
		/// </summary>
		public static bool IsValid(string value)
		{
			return ValidInternalNameRegexp.IsMatch(value);
		}
	}
}
