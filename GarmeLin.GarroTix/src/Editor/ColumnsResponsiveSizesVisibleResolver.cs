/*
 * Shows a Columns responsive-sizes property only when the base responsive visibility check passes
 * and the columns content distribution is Equal.
 */
using System.Linq;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using GarmeLin.SELDAZO.Common.PropertyDefinitions;
using ColumnsContentDistributionProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.ColumnsContentDistributionProperty;

namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	/// Handles visibility of Columns{size}ResponsiveSizes property
	/// </summary>
	public class ColumnsResponsiveSizesVisibleResolver : VisibleIfResponsiveResolver
	{
		/// <summary>
		/// Adds ContentDistribution to the base dependencies, treating a null base list as empty,
		/// so visibility is recomputed when the distribution changes.
		/// </summary>
		public override string[] GetDependencies()
		{
			return (base.GetDependencies() ?? Enumerable.Empty<string>()).Append(
				"ContentDistribution").ToArray();
		}

		public override bool IsVisible(IPropertyBag properties)
		{

			return base.IsVisible(properties) && ColumnsContentDistributionProperty.Instance.GetValue(properties) == ColumnsContentDistribution.Equal;
		}
	}
}
