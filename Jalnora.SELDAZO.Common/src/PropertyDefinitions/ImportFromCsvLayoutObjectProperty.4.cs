	/*
	 * An abstract subclass of KBObjectReferenceProperty that adds no members.
	 */
	using Jalnora.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
  public abstract class ImportFromCsvLayoutObjectProperty : LanviRa.Utils.PropertiesDefinition.KBObjectReferenceProperty
  {
  }
}
