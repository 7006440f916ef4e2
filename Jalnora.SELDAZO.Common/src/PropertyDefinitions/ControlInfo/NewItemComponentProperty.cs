/*
 * Abstract property holding a KBObjectReference; subclasses must call the protected constructor,
 * which hands "NewItemComponent" and "New item component" to the Property<KBObjectReference> base
 * constructor. No other members are declared.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Constants;
using LanviRa.Utils;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class NewItemComponentProperty : Property<KBObjectReference>
    {
        protected NewItemComponentProperty() : base("NewItemComponent", "New item component")
        {
        }
    }
}
