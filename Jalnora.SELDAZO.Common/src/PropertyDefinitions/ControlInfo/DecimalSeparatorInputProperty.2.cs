/*
 * Abstract DecimalSeparatorInput property; its static constructor sets the name
 * DecimalSeparatorInput before first use.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class DecimalSeparatorInputProperty : Property<DecimalSeparatorInput>
	{
		static DecimalSeparatorInputProperty()
		{
			PropertyName = "DecimalSeparatorInput";
		}
	}
}
