/*
 * Provides a shared property of type StandardActivityType whose default resolver yields None
 * whatever the property bag holds.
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

	public class StandardActivityTypeProperty : Property<StandardActivityType>
	{
		public static StandardActivityTypeProperty Instance { [MethodImpl(MethodImplOptions.NoInlining)]get; } = new StandardActivityTypeProperty();

		private class LocalDefaultResolver : IDefaultResolver
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string[] GetDependencies()
			{
				return dependencies;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// The bag is never read, so the default is None and the method returns true even
				// for an empty bag.
				value = StandardActivityType.None;
				return true;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static StandardActivityTypeProperty()
		{
			// Fills the dependencies array that the nested resolver returns; it runs before the
			// first access to that static member.
			dependencies = new[] { "gxobject" };
		}
	}
}
