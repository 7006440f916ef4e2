/*
 * Abstract responsive-sizes property that appears only in a responsive context and only while
 * content distribution is column percentages. The proxy supplies both the context check and the
 * distribution property to read.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class ColumnsResponsiveSizesProperty : Property<ResponsiveSizes>
	{
		public const string PropertyName = "ResponsiveSizes";

		private class LocalVisibleResolver : IVisibleResolver
		{
			private readonly IColumnsPropertiesProxy proxy;

			public LocalVisibleResolver(IColumnsPropertiesProxy proxy)
			{
				this.proxy = proxy;
			}

			public string[] GetDependencies()
			{
				// This literal matches ColumnsContentDistributionProperty.PropertyName, the
				// property whose value IsVisible reads.
				return ["ContentDistribution"];
			}

			public bool IsVisible(IPropertyBag properties)
			{
				return proxy.IsInResponsiveContext(properties) && proxy.GetColumnsContentDistributionProperty().GetValue(properties) == ColumnsContentDistribution.ColumnsPercentages;
			}
		}

		protected ColumnsResponsiveSizesProperty(IColumnsPropertiesProxy proxy)
			: base(PropertyName)
		{
			VisibleResolver = new LocalVisibleResolver(proxy);
		}
	}
}
