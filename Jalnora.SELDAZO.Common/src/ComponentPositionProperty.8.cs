/*
 * Exposes one shared ComponentPositionProperty instance, and callers read its property definition
 * through that instance.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public class ComponentPositionProperty : Property<ComponentPosition>
	{
		public static ComponentPositionProperty Instance { get; } = new ComponentPositionProperty();

		public static PropDefinition PropertyDefinition => Instance.Definition;
	}
}
