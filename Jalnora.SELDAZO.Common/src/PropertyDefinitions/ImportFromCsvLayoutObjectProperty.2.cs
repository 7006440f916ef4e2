/*
 * Declares an abstract KBObjectReferenceProperty subtype for the CSV import layout object, adding
 * no members.
 */
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public abstract class ImportFromCsvLayoutObjectProperty : KBObjectReferenceProperty
    {
    }
}
