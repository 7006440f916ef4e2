/*
 * Abstract boolean property that the other CSV-export properties reference and read.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
    public abstract class ExportToCsvProperty : Property<bool>
    {
	}
}
