/*
 * Exposes a single shared instance of a string-valued property through the static Instance
 * accessor.
 */
namespace Jalnora.SELDAZO.Common
{
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Architecture.Common.Properties;
	using Jalnora.Common.Properties;
	using Jalnora.Common.Resources;
	using Jalnora.Genexus.Common.Resolvers;
	using Jalnora.Genexus.Common.Resources;
	using Jalnora.Udm.Framework;

	using LanviRa.Utils;

	using LanviRa.Resources;
	using System.Runtime.CompilerServices;

	public class TransactioNameProperty : Property<string>
	{
		/// <summary>
		/// Created once during type initialization, so every access returns the same object.
		/// </summary>
		public static TransactioNameProperty Instance { [MethodImpl(MethodImplOptions.NoInlining)]get; } = new TransactioNameProperty();
	}
}
