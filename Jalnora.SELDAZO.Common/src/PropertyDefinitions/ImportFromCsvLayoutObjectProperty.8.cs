/*
 * Declares an abstract property type for the CSV import layout object. It adds no members and
 * takes all its behaviour from KBObjectReferenceProperty.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Selectors;
using Artech.Common.Properties;
using Artech.Common.Services;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class ImportFromCsvLayoutObjectProperty : KBObjectReferenceProperty
	{
	}
}
