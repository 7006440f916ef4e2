/*
 * A singleton string setting for the value a check box stores when checked. It is empty by default
 * and shown only for CheckBox controls. The validity rule defined here is shared with
 * UncheckValueProperty, and the visibility rule lives in UncheckValueProperty.cs.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class CheckedValueProperty : Property<string>
	{
		#region PropertyName
		public const string PropertyName = "CheckedValue";
		#endregion

		#region Constructors
		private CheckedValueProperty() : base(PropertyName)
		{
			Category = @"item\Check Box";
			DefaultValue = string.Empty;

			VisibleResolver = new CheckboxPropertiesVisibleResolver();
			ValidResolver = new CheckboxPropertiesValidResolver();
		}
		#endregion

		#region Properties
		public static CheckedValueProperty Instance { get; } = new CheckedValueProperty();
		#endregion
	}

	#region CheckboxPropertiesValidResolver
	class CheckboxPropertiesValidResolver : IValidResolver
	{
		public string[] GetDependencies()
		{
			return new string[] { "ControlType" };
		}

		public bool IsValid(IPropertyBag propertyBag, object value)
		{
			// Any value is valid for a non-CheckBox type. A CheckBox needs a non-empty string, so
			// the empty default fails, and so does any non-string value, because the cast to
			// string yields null.
			return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") != LanviRaControlType_Enum.CheckBox || !string.IsNullOrEmpty(value as string);
		}
	}
	#endregion
}
