/*
 * Abstract object-reference property with a settable link to an ExportToCsvProperty.
 */
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
    public abstract class ExportToCsvLayoutObjectProperty : KBObjectReferenceProperty
    {
		public ExportToCsvProperty ExportToCsvProperty { get; set; }
	}
}
