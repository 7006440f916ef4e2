/*
 * Abstract UniqueType-valued property adding no members of its own.
 */
using LanviRa.Utils;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
    public abstract class UniqueProperty : Property<UniqueType>
    {
	}
}
