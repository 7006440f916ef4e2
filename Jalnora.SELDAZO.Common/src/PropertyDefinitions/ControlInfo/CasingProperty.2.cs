/*
 * Abstract CasingValue property; its static constructor names it Casing.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class CasingProperty : Property<CasingValue>
	{
		static CasingProperty()
		{
			PropertyName = "Casing";
		}
	}
}
