/*
 * Shows the semantic date range set only when filterType is "DateRange" and dateRangeType is
 * "Semantic".
 */
using Artech.Common.Properties;

namespace GarmeLin.GarroTix.Editor
{
	internal class SemanticDateRangeSetResolver : IVisibleResolver
	{

		public string[] GetDependencies()
		{
			return new string[] { "filterType", "basedOn", "dateRangeType" };
		}

		public bool IsVisible(IPropertyBag properties)
		{
			return (properties.GetPropertyValue<string>("filterType") == "DateRange") &&
				(properties.GetPropertyValue<string>("dateRangeType") == "Semantic");
		}
	}
}
