/*
 * Holds one shared property object whose value is a Code, and exposes that object's definition
 * through a static shortcut.
 */
namespace Jalnora.SELDAZO.Common
{
	using Jalnora.Architecture.Common.Properties;
	using Jalnora.Common.Properties;
	using Jalnora.Common.Resources;
	using Jalnora.Genexus.Common.Objects.Asdts;
	using Jalnora.Genexus.Common.Resolvers;
	using Jalnora.Genexus.Common.Resources;

	using LanviRa.Resources;
	using LanviRa.Utils;

	using System.Runtime.CompilerServices;

	public class QueryAdditionalConditionsProperty : Property<Code>
	{
		public static QueryAdditionalConditionsProperty Instance { [MethodImpl( MethodImplOptions.NoInlining )] get; } = new QueryAdditionalConditionsProperty();
		/// <summary>
		/// Goes through Instance, so the definition always belongs to the single shared object.
		/// </summary>
		public static PropDefinition PropertyDefinition { [MethodImpl( MethodImplOptions.NoInlining )]get { return Instance.Definition; } }
	}
}
