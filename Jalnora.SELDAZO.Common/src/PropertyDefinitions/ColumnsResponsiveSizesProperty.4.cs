/*
 * Decides when the columns responsive sizes property is shown. A nested resolver, built around the
 * columns proxy, shows it only when the proxy reports a responsive context and content
 * distribution is ColumnsPercentages.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract partial class ColumnsResponsiveSizesProperty : Property<ResponsiveSizes>
	{
		private partial class LocalVisibleResolver : IVisibleResolver
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public LocalVisibleResolver(IColumnsPropertiesProxy proxy)
			{
				this.proxy = proxy;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public string[] GetDependencies() { return new string[] { "ContentDistribution" }; }

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool IsVisible(IPropertyBag properties)
			{
				// The responsive check comes first, so the content distribution value is read only
				// inside a responsive context.
				return this.proxy.IsInResponsiveContext(properties) && this.proxy.GetColumnsContentDistributionProperty().GetValue(properties) == ColumnsContentDistribution.ColumnsPercentages;
			}
		}
	}

}
