/*
 * Abstract ToggleStyle property; its static constructor sets the name ToggleStyle before first
 * use.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class ToggleStyleProperty : Property<ToggleStyle>
	{
		static ToggleStyleProperty()
		{
			PropertyName = "ToggleStyle";
		}
	}
}
