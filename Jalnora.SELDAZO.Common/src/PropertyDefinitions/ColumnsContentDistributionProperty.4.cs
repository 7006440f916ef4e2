/*
 * Decides when the columns content distribution property is shown: a nested visibility resolver
 * asks the columns proxy whether the property bag is in a responsive context.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract partial class ColumnsContentDistributionProperty : Property<ColumnsContentDistribution>
	{
		private partial class LocalVisibleResolver : IVisibleResolver
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public LocalVisibleResolver(IColumnsPropertiesProxy proxy)
			{
				this.proxy = proxy;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public string[] GetDependencies() { return new string[0]; }

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool IsVisible(IPropertyBag properties)
			{
				return this.proxy.IsInResponsiveContext(properties);
			}
		}
	}

}
