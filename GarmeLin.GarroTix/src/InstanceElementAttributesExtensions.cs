// The validator reads a control info's properties (control type, add item, contextual default,
// numeric step and range) and a filter's display place straight from the element's attributes
// (ci.Attributes.GetControlType(), f.Attributes.GetDisplayIn(), ...) through these readers. Each reads the
// property definition 008 builds for the attribute.
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils.PropertiesDefinition;
using GarmeLin.SELDAZO.Common.PropertyDefinitions;
using ControlTypeProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.ControlTypeProperty;

namespace GarmeLin.GarroTix
{
	public static class InstanceElementAttributesExtensions
	{
		public static LanviRaControlType_Enum GetControlType(this PatternInstanceElementAttributes attributes)
		{
			return ControlTypeProperty.Instance.GetValue(attributes);
		}

		public static FilterDisplayIn_Enum GetDisplayIn(this PatternInstanceElementAttributes attributes)
		{
			return GarmeLin.SELDAZO.Common.PropertiesDefinition.FilterAttributeDisplayInProperty.Instance.GetValue(attributes);
		}

		public static bool GetEnableAddItem(this PatternInstanceElementAttributes attributes)
		{
			return EnableAddItemProperty.Instance.GetValue(attributes);
		}

		public static SELDAZOObjectReference GetAddItemComponent(this PatternInstanceElementAttributes attributes)
		{
			return AddItemComponentProperty.Instance.GetValue(attributes);
		}

		public static SELDAZOObjectReference GetSetAsContextualDefaultForCtl(this PatternInstanceElementAttributes attributes)
		{
			return SetAsContextualDefaultForCtlProperty.Instance.GetValue(attributes);
		}

		public static string GetNumericControlTypeStep(this PatternInstanceElementAttributes attributes)
		{
			return NumericControlTypeStepProperty.Instance.GetValue(attributes);
		}

		public static string GetNumericControlTypeMin(this PatternInstanceElementAttributes attributes)
		{
			return NumericControlTypeMinProperty.Instance.GetValue(attributes);
		}

		public static string GetNumericControlTypeMax(this PatternInstanceElementAttributes attributes)
		{
			return NumericControlTypeMaxProperty.Instance.GetValue(attributes);
		}
	}
}
