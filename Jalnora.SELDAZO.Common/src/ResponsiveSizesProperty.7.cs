/*
 * Declares an abstract base property that holds ResponsiveSizes values and adds no members beyond
 * the ones it inherits.
 */
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Properties.UI;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.CustomTypes.Viewers;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public abstract class ResponsiveSizesProperty : Property<ResponsiveSizes>
	{
	}
}
