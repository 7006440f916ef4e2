/*
 * Holds control and variable names shared by grid layouts, builds per-grid names by appending a
 * suffix, and lists a grid's content views in a fixed order.
 */
using Artech.Genexus.Common;
using LanviRa.Utils;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Common
{
	public static class IGridExtensions
	{

		public const string SettingsControlContainerId = "GridSettings_GlobalTable";

		/// <summary>
		/// For example, grid Orders gives GridSettings_GlobalTable_Orders.
		/// PagingControlContainerName builds its name the same way.
		/// </summary>
		public static string SettingsControlContainerName(string gridName)
		{
			return SettingsControlContainerId + "_" + gridName;
		}
		public const string PagingControlContainerId = "PaginationBar_PagingContainerTable";

		public static string PagingControlContainerName(string gridName)
		{
			return PagingControlContainerId + "_" + gridName;
		}

		public const string GenericSearchFieldLayoutControl = "LanviRaGenericSearchField";


		/// <summary>
		/// A single shared instance: a VARCHAR of length 100, named the same as
		/// GenericSearchFieldVariableId.
		/// </summary>
		public static readonly VariableDefinition GenericSearchFieldVariable = new VariableDefinition("LanviRaGenericSearchField", eDBType.VARCHAR, 100);
		public const string GenericSearchFieldVariableId = "LanviRaGenericSearchField";

		public const string GenericSearchFieldVariableNamePrefix = "GenericFilter";

		public const string GenericSearchFieldVariableId_PreviousValue = GenericSearchFieldVariableId + "_PreviousValue";
		public const string GenericSearchFieldVariableNamePrefix_PreviousValue = GenericSearchFieldVariableNamePrefix + "_PreviousValue";

		public static string GenericSearchFieldPreviousVariableName()
		{
			return GenericSearchFieldVariableId_PreviousValue;
		}

		public const string ViewSelectorVariableId = "SelectedContentView";

		/// <summary>
		/// An extension on a plain string: Orders gives SelectedContentView_Orders.
		/// </summary>
		public static string ViewSelectorVariableName(this string name)
		{
			return ViewSelectorVariableId + "_" + name;
		}

		public static string GetViewSwitchToolbarControlName (this string name)
		{
			return name + "_ViewSwitchToolbar";
		}

		/// <summary>
		/// Yields standard, layout, business analysis and calendar content in that order, skipping
		/// null ones. Being an iterator, it reads the grid's properties again on each enumeration.
		/// </summary>
		public static IEnumerable<IGridElementContent> GetAvailableContentViewOptions(IGrid grid)
		{
			if (grid.StandardGridContent != null)
				yield return grid.StandardGridContent;

			if (grid.LayoutContent != null)
				yield return grid.LayoutContent;

			if (grid.BusinessAnalysisView != null)
				yield return grid.BusinessAnalysisView;

			if (grid.CalendarView != null)
				yield return grid.CalendarView;
		}
	}
}
