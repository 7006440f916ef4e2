/*
 * Declares an abstract string-valued property type with no members of its own.
 */
using Artech.Common.Properties;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class AddItemCaptionProperty : Property<string>
	{
	}
}
