/*
 * Abstract Code-typed property with a settable link to an ExportToCsvProperty.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
    public abstract class ExportToCsvConditionProperty : Property<Code>
    {
		public ExportToCsvProperty ExportToCsvProperty { get; set; }
	}
}
