/*
 * Boolean property type that the other export properties read to decide visibility.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
    public abstract class ExportToCsvProperty : Property<bool>
    {
    }
}
