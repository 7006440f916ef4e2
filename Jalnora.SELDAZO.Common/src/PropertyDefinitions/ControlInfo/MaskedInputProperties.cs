/*
 * Declares four properties of the LanviRa masked input control, each with its own default: an
 * empty mask, IsNumericMask false, OutputValue WithMask and Casing None. Each property gets its
 * own MaskedInputPropertiesVisibleResolver. That resolver shows the property only while
 * ControlType is MaskedInputLanviRa and lists ControlType as its single dependency.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class MaskProperty : Property<string>
	{
		internal static readonly string PropertyName = "Mask";

		protected MaskProperty() : base(PropertyName, PropertyName)
		{
			// Empty rather than null, so an unset mask reads as a blank string.
			DefaultValue = string.Empty;
			Category = "item\\Masked Input LanviRa";
			VisibleResolver = new MaskedInputPropertiesVisibleResolver();
		}
	}
	public abstract class IsNumericMaskProperty : Property<bool>
	{
		internal static readonly string PropertyName = "IsNumericMask";

		protected IsNumericMaskProperty() : base(PropertyName, PropertyName)
		{
			DefaultValue = false;
			Description = "Is Numeric";
			Category = "item\\Masked Input LanviRa";
			VisibleResolver = new MaskedInputPropertiesVisibleResolver();
		}
	}
	public abstract class OutputValueProperty : Property<OutputValue>
	{
		internal static readonly string PropertyName = "OutputValue";

		protected OutputValueProperty() : base(PropertyName, PropertyName)
		{
			DefaultValue = OutputValue.WithMask;
			Category = "item\\Masked Input LanviRa";
			VisibleResolver = new MaskedInputPropertiesVisibleResolver();
		}
	}
	public abstract class CasingProperty : Property<CasingValue>
	{
		internal static readonly string PropertyName = "Casing";

		protected CasingProperty() : base(PropertyName, PropertyName)
		{
			DefaultValue = CasingValue.None;
			Category = "item\\Masked Input LanviRa";
			VisibleResolver = new MaskedInputPropertiesVisibleResolver();
		}
	}
	public class MaskedInputPropertiesVisibleResolver : IVisibleResolver
	{
		protected virtual LanviRaControlType_Enum GetControlType(IPropertyBag properties)
		{
			return properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
		}

		public virtual string[] GetDependencies()
		{
			return new[] { "ControlType" };
		}
		public bool IsVisible(IPropertyBag properties)
		{
			// A subclass can change where GetControlType reads the type, but IsVisible is not
			// virtual and always compares against MaskedInputLanviRa.
			return GetControlType(properties) == LanviRaControlType_Enum.MaskedInputLanviRa;
		}
	}
}
