/*
 * Declares an abstract property typed to ResponsiveSizes with no members of its own; it cannot be
 * created directly, so subclasses must supply any resolvers or instances.
 */
namespace Jalnora.SELDAZO.Common
{
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Architecture.Common.Properties;
	using Jalnora.Architecture.UI.Framework.Services;
	using Jalnora.Common.Properties;
	using Jalnora.Common.Resources;
	using Jalnora.Genexus.Common.CustomTypes;
	using Jalnora.Genexus.Common.Resolvers;
	using Jalnora.Genexus.Common.Resources;

	using LanviRa.Logging;
	using LanviRa.Resources;
	using LanviRa.Utils;

	using System.Runtime.CompilerServices;

	public abstract class ResponsiveSizesProperty : Property<ResponsiveSizes>
	{
	}
}
