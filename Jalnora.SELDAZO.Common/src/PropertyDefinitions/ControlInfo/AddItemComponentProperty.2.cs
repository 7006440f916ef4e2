/*
 * Declares an abstract property type that adds nothing to the KB object reference property it
 * derives from.
 */
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class AddItemComponentProperty : LanviRa.Utils.PropertiesDefinition.KBObjectReferenceProperty
    {}
}
