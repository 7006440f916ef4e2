/*
 * Abstract base for a property whose value is a ResponsiveSizes; it adds no members.
 */
using LanviRa.Utils;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.Common
{
	public abstract class ResponsiveSizesProperty : Property<ResponsiveSizes>
	{
	}
}
