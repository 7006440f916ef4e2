/*
 * Abstract property that holds a KBObjectReference and declares no members.
 */
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class NewItemComponentProperty : Property<KBObjectReference>
	{		
	}
}
