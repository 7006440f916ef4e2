/*
 * Backs the wizard's "Work with" page: the nested JavascriptMethods object receives option changes
 * from the page script and writes them into Page.Result. Each handler first checks the incoming
 * value against an allowed list or an enum parse. It stores the value only when it differs, then
 * calls UpdatePreview, so an invalid or unchanged value triggers no redraw. UpdatePreview enables
 * dependent controls, syncs standard actions in the layout preview provider and pushes fresh
 * preview HTML into the preview frame. Changing the layout set goes through SetWebLayoutSet, which
 * OnActivate also calls with the currently selected set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using GarmeLin.GarroTix;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using LanviRa.Utils.UI.HtmlWizard;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class WorkWithPage : Page
	{
		private partial class JavascriptMethods : WebPage.IJavascriptMethods
		{
			/// <summary>
			/// The returned name is the namespace that the IJavascriptMethods contract reports for
			/// these methods.
			/// </summary>
			public string JsNamespace
			{
				get
				{
					return "ww";
				}
			}

			/// <summary>
			/// The setter casts to WorkWithPage, so assigning any other WebPage type throws
			/// InvalidCastException.
			/// </summary>
			public WebPage Parent
			{
				get
				{
					return Page;
				}
				set
				{
					Page = (WorkWithPage)value;
				}
			}

			/// <summary>
			/// workWithNo is 1-based: it is stored as is in CurrentWorkWithNo, and GetWebLayoutSet
			/// receives workWithNo - 1, so 1 selects the set at index 0.
			/// </summary>
			public void SetWebLayoutSet(int workWithNo)
			{
				CurrentWorkWithNo = workWithNo;
				Page.Result.SelectedWebLayoutSet = Page.Result.DscTheme.GetWebLayoutSet(CurrentWorkWithNo - 1);
				// The content placeholder must hold the new set's grid sample layout before the
				// old sample components are cleared and the preview is rebuilt.
				Page.Result.PreviewProvider.ObjectInContentPlaceHolder = Page.Result.SelectedWebLayoutSet.GridSampleLayout.Get(Context.Model);
				Page.Result.PreviewProvider.ClearSampleComponents();
				// The wait HTML stays in the preview frame until UpdatePreview replaces it through
				// SetHtml.
				Page.SetWaitHtml(Page.PreviewFrame);
				UpdatePreview();
			}

			private void UpdatePreview()
			{
				// Export/report positions stay editable while export is enabled for this page or
				// the global report action is on by default.
				Page.SetEnable("ExportReportPositions", Page.Result.LayoutItems.exportEnabled.Value || GarroTixSettings.Instance.StandardActions.Report.DefaultMode);
				Page.SetEnable("ShowRecordCount", Page.Result.LayoutObject.HasRecordCountTextblock && GarroTixSettings.Instance.Grid.WorkWithGrid.DisplayPageCount);
				Page.SetEnable("ShowGenericFilter", Page.Result.LayoutObject.SupportsGenericFilters);
				// The six standard actions follow the global StandardActions default modes, so
				// each call leaves the preview provider in line with the current settings.
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Insert.DefaultMode, "Insert");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Update.DefaultMode, "Update");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Delete.DefaultMode, "Delete");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Display.DefaultMode, "Display");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Report.DefaultMode, "Report");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Export.DefaultMode, "Export");
				// Called last, so the generated HTML reflects every value and action set above.
				Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
			}

			/// <summary>
			/// A true test adds the named action to the layout preview, and a false test removes
			/// it.
			/// </summary>
			private void AddRemoveAction(bool test, string actionName)
			{
				if (test)
				{
					Page.Result.LayoutPreviewProvider.AddAction(actionName);
				}
				else
				{
					Page.Result.LayoutPreviewProvider.RemoveAction(actionName);
				}
			}

			/// <summary>
			/// Maps the description to its 0-based index and adds 1, so the int overload's range
			/// and duplicate checks decide whether anything happens.
			/// </summary>
			public void LayoutSetChanged(string layoutDescription)
			{
				LayoutSetChanged((Page.Result.DscTheme.GetWebLayoutSetIndex(layoutDescription)) + 1);
			}

			public void ShowPanelTitleChanged(bool value)
			{
				if (Page.Result.LayoutItems.showPanelTitle.Value != value)
				{
					Page.Result.LayoutItems.showPanelTitle.Value = value;
					UpdatePreview();
				}
			}

			public void InsertPositionChanged(string position)
			{
				// A position not found in the allowed list makes FirstOrDefault return null, so
				// the call is ignored and no preview is built.
				if (Page.InsertActionPositions.FirstOrDefault(x => x == position) != null)
				{
					if (Page.Result.LayoutItems.insertPosition.Value != position)
					{
						Page.Result.LayoutItems.insertPosition.Value = position;
						UpdatePreview();
					}
					else {
						return;
					}
				}
			}

			public void UpdateDeletePositionChanged(string position)
			{
				if (Page.UpdateDeletePositions.FirstOrDefault(x => x == position) != null)
				{
					if (Page.Result.LayoutItems.updatePosition.Value != position)
					{
						Page.Result.LayoutItems.updatePosition.Value = position;
						UpdatePreview();
					}
					else {
						return;
					}
				}
			}

			public void ExportReportPositionChanged(string position)
			{
				if (Page.ExportReportPositions.FirstOrDefault(x => x == position) != null)
				{
					if (Page.Result.LayoutItems.exportPosition.Value != position)
					{
						Page.Result.LayoutItems.exportPosition.Value = position;
						UpdatePreview();
					}
					else {
						return;
					}
				}
			}

			public void ActionsInGridPositionChanged(string position)
			{
				if (Page.ActionsInGridPositions.FirstOrDefault(x => x == position) != null)
				{
					if (Page.Result.LayoutItems.actionsInGridPosition.Value != position)
					{
						Page.Result.LayoutItems.actionsInGridPosition.Value = position;
						UpdatePreview();
					}
					else {
						return;
					}
				}
			}

			public void ActionsInGridVisibilityChanged(string position)
			{
				GridActionsVisibility pos;
				// Enum.TryParse is case-sensitive here and also accepts numeric strings. Text that
				// fails to parse leaves the setting and the preview untouched.
				if (Enum.TryParse<GridActionsVisibility>(position, out pos))
				{
					if (Page.Result.LayoutItems.actionsInGridVisibility.Value != pos)
					{
						Page.Result.LayoutItems.actionsInGridVisibility.Value = pos;
						UpdatePreview();
					}
					else
					{
						return;
					}
				}
			}

			public void OverflowMenuPositionChanged(string position)
			{
				OverflowMenuPositionEnum pos;
				if (Enum.TryParse<OverflowMenuPositionEnum>(position, out pos))
				{
					if (Page.Result.LayoutItems.overflowPosition.Value != pos)
					{
						Page.Result.LayoutItems.overflowPosition.Value = pos;
						UpdatePreview();
					}
					else
					{
						return;
					}
				}
			}

			public void FiltersLabelPositionChanged(string position)
			{
				DescriptionLayoutValue pos;
				if (Enum.TryParse<DescriptionLayoutValue>(position, out pos))
				{
					if (Page.Result.LayoutItems.filterLabelPosition.Value != pos)
					{
						Page.Result.LayoutItems.filterLabelPosition.Value = pos;
						UpdatePreview();
					}
					else
					{
						return;
					}
				}
			}

			/// <summary>
			/// This handler and those below share one pattern: store the flag only when it differs,
			/// then rebuild the preview once.
			/// </summary>
			public void DisplayEnabledClicked(bool value)
			{
				if (Page.Result.LayoutItems.displayActionEnabled.Value != value)
				{
					Page.Result.LayoutItems.displayActionEnabled.Value = value;
					UpdatePreview();
				}
				else
				{
					return;
				}
			}

			public void ExportEnabledClicked(bool value)
			{
				if (Page.Result.LayoutItems.exportEnabled.Value != value)
				{
					Page.Result.LayoutItems.exportEnabled.Value = value;
					UpdatePreview();
				}
				else {
					return;
				}
			}

			public void ReportEnabledClicked(bool value)
			{
				if (Page.Result.LayoutItems.reportEnabled.Value != value)
				{
					Page.Result.LayoutItems.reportEnabled.Value = value;
					UpdatePreview();
				}
				else {
					return;
				}
			}

			public void ColumnSelectionEnabledClicked(bool value)
			{
				if (Page.Result.LayoutItems.columnSelectionEnabled.Value != value)
				{
					Page.Result.LayoutItems.columnSelectionEnabled.Value = value;
					UpdatePreview();
				}
				else {
					return;
				}
			}

			/// <summary>
			/// Unlike the other flags, this one lives directly on Result rather than in
			/// LayoutItems.
			/// </summary>
			public void ShowRowsPerPageClicked(bool value)
			{
				if (Page.Result.ShowRowsPerPage != value)
				{
					Page.Result.ShowRowsPerPage = value;
					UpdatePreview();
				}
				else {
					return;
				}
			}

			public void ShowPageCountClicked(bool value)
			{
				if (Page.Result.LayoutItems.showPageCount.Value != value)
				{
					Page.Result.LayoutItems.showPageCount.Value = value;
					UpdatePreview();
				}
				else {
					return;
				}
			}

			public void ShowRecordCountClicked(bool value)
			{
				if (Page.Result.LayoutItems.showRecordCount.Value != value)
				{
					Page.Result.LayoutItems.showRecordCount.Value = value;
					UpdatePreview();
				}
				else {
					return;
				}
			}

			public void ShowGenericFilterClicked(bool value)
			{
				if (Page.Result.LayoutItems.showGenericFilter.Value != value)
				{
					Page.Result.LayoutItems.showGenericFilter.Value = value;
					UpdatePreview();
				}
				else {
					return;
				}
			}

			/// <summary>
			/// Guards run in order: above the set count, equal to the current number, or below 1
			/// all do nothing. With three sets and current number 2, inputs 4, 2 and 0 are ignored,
			/// while 3 calls SetWebLayoutSet(3).
			/// </summary>
			public void LayoutSetChanged(int currentWorkWithNo)
			{
				if (currentWorkWithNo > Page.Result.DscTheme.ActualWebLayoutSets.Count)
				{
					return;
				}
				if (currentWorkWithNo == CurrentWorkWithNo)
				{
					return;
				}
				if (currentWorkWithNo < 1)
				{
				}
				else {
					SetWebLayoutSet(currentWorkWithNo);
				}
			}
		}
		public override string Description
		{
			get
			{
				return "Work with";
			}
		}
		public override string Html
		{
			get
			{
				return WorkWithPageHtml.Html;
			}
		}

		/// <summary>
		/// The position lists below are the allowed values the change handlers check against.
		/// Insert, update/delete and export/report all draw on SettingsActionElement.LayoutValue.
		/// </summary>
		public IEnumerable<string> InsertActionPositions
		{
			get
			{
				return typeof(SettingsActionElement.LayoutValue).InStringClass();
			}
		}

		public IEnumerable<string> UpdateDeletePositions
		{
			get
			{
				return typeof(SettingsActionElement.LayoutValue).InStringClass();
			}
		}

		public IEnumerable<string> ActionsInGridPositions
		{
			get
			{
				return typeof(SettingsWWGridElement.ActionsLayoutValue).InStringClass();
			}
		}

		/// <summary>
		/// These are the same enum names that ActionsInGridVisibilityChanged can parse back.
		/// </summary>
		public IEnumerable<string> ActionsInGridVisibility
		{
			get
			{
				return Enum.GetNames(typeof(GridActionsVisibility));
			}
		}

		public IEnumerable<string> ExportReportPositions
		{
			get
			{
				return typeof(SettingsActionElement.LayoutValue).InStringClass();
			}
		}

		public IEnumerable<string> FilterLabelsPositions
		{
			get
			{
				return typeof(DescriptionLayoutValue).InEnum();
			}
		}

		public IEnumerable<string> OverflowMenuPositions
		{
			get
			{
				return typeof(OverflowMenuPositionEnum).InEnum();
			}
		}

		/// <summary>
		/// The master page is checked before the layout set is reapplied. Calling SetWebLayoutSet
		/// directly bypasses LayoutSetChanged's same-number guard, so the preview is rebuilt on
		/// every activation.
		/// </summary>
		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);
			JavascriptMethodsClass.SetWebLayoutSet(Result.DscTheme.GetWebLayoutSetIndex(Result.SelectedWebLayoutSet) + 1);
			base.OnActivate();
		}
	}
}
