/*
 * Declares an abstract property type whose value is a UniqueType, with no members.
 */
using LanviRa.Utils;
using Artech.Common;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
	public abstract class UniqueProperty : Property<UniqueType>
	{
	}
}
