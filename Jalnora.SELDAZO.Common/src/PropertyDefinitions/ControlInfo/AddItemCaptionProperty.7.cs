/*
 * Declares an abstract string-valued property type with no members of its own.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class AddItemCaptionProperty : Property<string>
	{
	}
}
