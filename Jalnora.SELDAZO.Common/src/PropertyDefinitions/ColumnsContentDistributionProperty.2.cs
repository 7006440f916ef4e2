/*
 * Shows the content distribution property only when the columns proxy reports a responsive
 * context.
 */
using Jalnora.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract partial class ColumnsContentDistributionProperty : Property<ColumnsContentDistribution>
	{
		private partial class LocalVisibleResolver : IVisibleResolver
		{
			public LocalVisibleResolver(IColumnsPropertiesProxy proxy)
			{
				this.proxy = proxy;
			}

			/// <summary>
			/// An empty dependency list declares no other property whose change should re-evaluate
			/// this visibility.
			/// </summary>
			public string[] GetDependencies()
			{
				return new string[0];
			}

			public bool IsVisible(IPropertyBag properties)
			{
				return proxy.IsInResponsiveContext(properties);
			}
		}
	}
}
