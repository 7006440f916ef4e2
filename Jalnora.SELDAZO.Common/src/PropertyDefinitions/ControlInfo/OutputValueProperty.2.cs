/*
 * Abstract OutputValue property; its static constructor sets the name OutputValue before first
 * use.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class OutputValueProperty : Property<OutputValue>
	{
		static OutputValueProperty()
		{
			PropertyName = "OutputValue";
		}
	}
}
