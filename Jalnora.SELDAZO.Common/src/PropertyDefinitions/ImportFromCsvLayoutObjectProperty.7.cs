/*
 * Adds nothing to KBObjectReferenceProperty; it only gives this reference its own type.
 */
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class ImportFromCsvLayoutObjectProperty : KBObjectReferenceProperty
	{
	}
}
