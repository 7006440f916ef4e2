/*
 * Abstract base for properties holding ResponsiveSizes values. It adds no members.
 */
using LanviRa.Utils;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.Common
{
	public abstract class ResponsiveSizesProperty : Property<ResponsiveSizes>
	{
	}
}
