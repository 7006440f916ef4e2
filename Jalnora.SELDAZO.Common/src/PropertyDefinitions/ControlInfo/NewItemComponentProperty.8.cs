/*
 * Declares a KBObjectReference property definition that sets no property name itself.
 */
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class NewItemComponentProperty : Property<KBObjectReference>
	{
	}
}
