/*
 * Abstract property whose value is a UniqueType; it declares no members and inherits all behaviour
 * from Property.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using LanviRa.Resources;
using LanviRa.Utils;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.Common.Location;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
	public abstract class UniqueProperty : LanviRa.Utils.Property<UniqueType>
	{
	}
}
