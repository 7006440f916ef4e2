/*
 * An abstract object-reference property type with no members of its own.
 */
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class ImportFromCsvLayoutObjectProperty : KBObjectReferenceProperty
	{
	}
}
