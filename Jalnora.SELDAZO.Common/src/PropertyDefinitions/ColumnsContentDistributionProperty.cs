/*
 * Abstract content-distribution property, shown only when the proxy reports a responsive context
 * and defaulting to column percentages.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class ColumnsContentDistributionProperty : Property<ColumnsContentDistribution>
	{
		public const string PropertyName = "ContentDistribution";

		private class LocalVisibleResolver : IVisibleResolver
		{
			private readonly IColumnsPropertiesProxy proxy;

			public LocalVisibleResolver(IColumnsPropertiesProxy proxy)
			{
				this.proxy = proxy;
			}

			public string[] GetDependencies()
			{
				// No property dependencies are declared; visibility comes only from the proxy.
				return [];
			}

			public bool IsVisible(IPropertyBag properties)
			{
				return proxy.IsInResponsiveContext(properties);
			}
		}

		protected ColumnsContentDistributionProperty(IColumnsPropertiesProxy proxy)
			: base(PropertyName)
		{
			// ColumnsPercentages is also the value ColumnsResponsiveSizesProperty needs in order
			// to become visible.
			DefaultValue = ColumnsContentDistribution.ColumnsPercentages;
			VisibleResolver = new LocalVisibleResolver(proxy);
		}
	}
}
