/*
 * Declares an abstract property holding a KBObjectReference that adds no members beyond its base
 * type.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class NewItemComponentProperty : Property<KBObjectReference>
	{
	}
}
