/*
 * Declares an abstract property whose value is a UniqueType, with no added members.
 */
using Artech.Common.Helpers;
using LanviRa.Utils;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
	public abstract class UniqueProperty : Property<UniqueType>
	{
	}
}
