/*
 * Category path constants for item-level property groups, extending the library's Categories
 * class; each value is a backslash-separated path.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public class Categories : LanviRa.Utils.PropertiesDefinition.Categories
	{
		public const string Grid = "item\\Grid";
		public const string Security = "item\\Security";
		public const string ExportToSpreadsheet = "item\\Export to spreadsheet";
		public const string GenericFilter = "item\\Generic filter";
		public const string AutoLink = "item\\SELDAZO Tools\\AutoLink";
		/// <summary>
		/// Same path as AutoLink, so properties filed under either constant end up in one group.
		/// </summary>
		public const string LinkTo = "item\\SELDAZO Tools\\AutoLink";
		public const string Behavior = "item\\Behavior";
		public const string UIControls = "item\\UI Controls";
		public const string CalendarViews = "item\\Calendar Views";
		public const string Datasource = "item\\Datasource";
		public const string DetailWebComponent = "item\\Detail Web Component";
		public const string SplitDatepicker = "item\\Split date picker";
		public const string IntentBasedNavigation = "item\\Intent based navigation";
	}
}
