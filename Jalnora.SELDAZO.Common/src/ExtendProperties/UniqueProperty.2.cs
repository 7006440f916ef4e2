/*
 * Abstract property type whose value is a UniqueType.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
    public abstract class UniqueProperty : Property<UniqueType>
    {
    }
}
