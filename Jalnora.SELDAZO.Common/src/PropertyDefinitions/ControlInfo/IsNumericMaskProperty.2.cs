/*
 * Abstract boolean property; its static constructor sets the name IsNumericMask before first use.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class IsNumericMaskProperty : Property<bool>
	{
		static IsNumericMaskProperty()
		{
			PropertyName = "IsNumericMask";
		}
	}
}
