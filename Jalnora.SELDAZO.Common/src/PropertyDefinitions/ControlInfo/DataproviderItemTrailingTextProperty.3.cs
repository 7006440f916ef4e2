/*
 * Empty abstract string property; it declares no members and sets no name.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class DataproviderItemTrailingTextProperty : Property<string>
	{
	}
}
