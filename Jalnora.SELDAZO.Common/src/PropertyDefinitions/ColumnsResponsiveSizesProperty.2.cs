/*
 * Makes the responsive sizes property visible only in a responsive context and only while content
 * distribution is set to column percentages. The resolver names ContentDistribution as its single
 * dependency.
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract partial class ColumnsResponsiveSizesProperty : Property<ResponsiveSizes>
	{
		private partial class LocalVisibleResolver : IVisibleResolver
		{
			public LocalVisibleResolver(IColumnsPropertiesProxy proxy)
			{
				this.proxy = proxy;
			}

			public string[] GetDependencies()
			{
				return new string[1] { "ContentDistribution" };
			}

			public bool IsVisible(IPropertyBag properties)
			{
				// Outside a responsive context the distribution value is never read, and the
				// result is false.
				if (proxy.IsInResponsiveContext(properties))
				{
					return proxy.GetColumnsContentDistributionProperty().GetValue(properties) == ColumnsContentDistribution.ColumnsPercentages;
				}
				return false;
			}
		}
	}
}
