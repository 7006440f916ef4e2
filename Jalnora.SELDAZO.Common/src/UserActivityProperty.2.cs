/*
 * Holds one shared string-valued property object, reached through the static Instance property.
 */
namespace Jalnora.SELDAZO.Common
{
	using Jalnora.Architecture.Common.Properties;
	using Jalnora.Common.Properties;
	using Jalnora.Common.Resources;
	using Jalnora.Genexus.Common.Resolvers;
	using Jalnora.Genexus.Common.Resources;

	using LanviRa.Utils;

	using LanviRa.Resources;
	using System.Runtime.CompilerServices;

	public class UserActivityProperty : Property<string>
	{
		/// <summary>
		/// Same object on every access, built when the type is first initialized.
		/// </summary>
		public static UserActivityProperty Instance { [MethodImpl(MethodImplOptions.NoInlining)]get; } = new UserActivityProperty();
	}
}
