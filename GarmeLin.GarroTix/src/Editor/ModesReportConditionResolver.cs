using Artech.Common.Properties;

namespace GarmeLin.GarroTix.Editor
{
	//The user can select the Reports mode from the List or SDPanel patterns, this condition hides the mode when the Report property is false
	internal class ModesReportConditionResolver : IVisibleResolver
	{
		/// <summary>
		/// Visible only while the bag's "Report" value is true.
		/// </summary>
		public bool IsVisible(IPropertyBag properties) => properties.GetPropertyValue<bool>("Report");

		/// <summary>
		/// Listing "Report" here makes visibility get re-evaluated whenever that property changes.
		/// </summary>
		public string[] GetDependencies() => new string[] { "Report" };
	}
}
