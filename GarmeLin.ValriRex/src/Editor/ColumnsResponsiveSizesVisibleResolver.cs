/*
 * Shows column responsive sizes only when the base responsive check passes and the content
 * distribution is ByResponsiveSizes. "ContentDistribution" is added to the base dependencies, and
 * a null base list is treated as empty.
 */
using System.Linq;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using GarmeLin.SELDAZO.Common.PropertyDefinitions;
using ColumnsContentDistributionProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.ColumnsContentDistributionProperty;

namespace GarmeLin.ValriRex.Editor
{
	public class ColumnsResponsiveSizesVisibleResolver : VisibleIfResponsiveResolver, IVisibleResolver
	{
		public override string[] GetDependencies()
		{
			return (base.GetDependencies() ?? Enumerable.Empty<string>()).Append("ContentDistribution").ToArray();
		}

		public override bool IsVisible(IPropertyBag properties)
		{
			return base.IsVisible(properties) && ColumnsContentDistributionProperty.Instance.GetValue(properties) == ColumnsContentDistribution.ByResponsiveSizes;
		}
	}
}
