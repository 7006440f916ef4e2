// Written for a gap: the validator reads a control info's control type and a filter's display place straight from
// the element's attributes (ci.Attributes.GetControlType(), f.Attributes.GetDisplayIn()); no file held these
// readers. Each reads the property definition 008 builds for the attribute.
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;

namespace GarmeLin.GarroTix
{
	public static class InstanceElementAttributesExtensions
	{
		public static LanviRaControlType_Enum GetControlType(this PatternInstanceElementAttributes attributes)
		{
			return GarmeLin.SELDAZO.Common.PropertyDefinitions.ControlTypeProperty.Instance.GetValue(attributes);
		}

		public static FilterDisplayIn_Enum GetDisplayIn(this PatternInstanceElementAttributes attributes)
		{
			return GarmeLin.SELDAZO.Common.PropertiesDefinition.FilterAttributeDisplayInProperty.Instance.GetValue(attributes);
		}
	}
}
