/*
 * Abstract property holding a Code value; it adds no members.
 */
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
    public abstract class ExportToCsvConditionProperty : LanviRa.Utils.Property<Code>
    {
    }
}
