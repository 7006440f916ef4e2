/*
 * Provides one shared property object typed to ComponentPosition and a static accessor for its
 * definition, in the same singleton shape as the other property classes here.
 */
namespace Jalnora.SELDAZO.Common
{
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Architecture.Common.Properties;
	using Jalnora.Common.Properties;
	using Jalnora.Common.Resources;
	using Jalnora.Genexus.Common.Resolvers;
	using Jalnora.Genexus.Common.Resources;

	using LanviRa.Logging;
	using LanviRa.Resources;
	using LanviRa.Utils;

	using System.Runtime.CompilerServices;

	public class ComponentPositionProperty : Property<ComponentPosition>
	{
		/// <summary>
		/// Set by the initializer when the type loads, so Instance is never null when read.
		/// </summary>
		public static ComponentPositionProperty Instance { [MethodImpl(MethodImplOptions.NoInlining)]get; } = new ComponentPositionProperty();
		/// <summary>
		/// Equal to Instance.Definition, for callers that need only the definition.
		/// </summary>
		public static PropDefinition PropertyDefinition { [MethodImpl(MethodImplOptions.NoInlining)]get { return Instance.Definition; } }
	}
}
