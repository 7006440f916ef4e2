/*
 * Abstract property holding a knowledge-base object reference, adding nothing to
 * KBObjectReferenceProperty.
 */
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public abstract class ImportFromCsvLayoutObjectProperty : KBObjectReferenceProperty
    {
    }
}
