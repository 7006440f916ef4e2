/*
 * Abstract string property; its static constructor names it Mask before first use.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class MaskProperty : Property<string>
	{
		static MaskProperty()
		{
			PropertyName = "Mask";
		}
	}
}
