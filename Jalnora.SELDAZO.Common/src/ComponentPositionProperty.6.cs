/*
 * Exposes one shared instance of a ComponentPosition-typed property, plus its definition, for
 * static lookup.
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
