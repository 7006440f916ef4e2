/*
 * Declares a string-typed property definition with no behavior of its own.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class AddItemCaptionProperty : Property<string>
	{
	}
}
