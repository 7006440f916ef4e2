/*
 * Empty abstract KBObjectReference property; it declares no members and sets no name.
 */
using Artech.Architecture.Common.Objects;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class NewItemComponentProperty : Property<KBObjectReference>
	{
	}
}
