/*
 * Abstract property holding a KB object reference to a new-item component, with no members of its
 * own.
 */
using Artech.Common.Properties;
using Artech.Architecture.Common.Collections;
using LanviRa.Utils;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class NewItemComponentProperty : Property<KBObjectReference>
    {
    }
}
