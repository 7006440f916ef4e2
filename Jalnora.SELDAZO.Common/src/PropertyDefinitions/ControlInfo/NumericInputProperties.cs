/*
 * Declares the decimal separator input property of the LanviRa numeric input control. It defaults
 * to Explicit and is shown only while ControlType is NumericInputLanviRa.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class DecimalSeparatorInputProperty : Property<DecimalSeparatorInput>
	{
		internal static readonly string PropertyName = "DecimalSeparatorInput";

		protected DecimalSeparatorInputProperty() : base(PropertyName, PropertyName)
		{
			DefaultValue = DecimalSeparatorInput.Explicit;
			Category = "item\\Numeric Input LanviRa";
			VisibleResolver = new NumericInputPropertiesVisibleResolver();
		}
	}

	public class NumericInputPropertiesVisibleResolver : IVisibleResolver
	{
		protected virtual LanviRaControlType_Enum GetControlType(IPropertyBag properties)
		{
			return properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
		}

		public virtual string[] GetDependencies()
		{
			return new[] { "ControlType" };
		}

		/// <summary>
		/// A subclass can change where the control type is read, but not this comparison, because
		/// IsVisible is not virtual.
		/// </summary>
		public bool IsVisible(IPropertyBag properties)
		{
			return GetControlType(properties) == LanviRaControlType_Enum.NumericInputLanviRa;
		}
	}
}
