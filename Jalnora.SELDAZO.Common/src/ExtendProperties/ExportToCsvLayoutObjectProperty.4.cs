/*
 * Declares an abstract property that holds a reference to a knowledge base object, with no members
 * of its own.
 */
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
	public abstract class ExportToCsvLayoutObjectProperty : KBObjectReferenceProperty
	{
	}
}
