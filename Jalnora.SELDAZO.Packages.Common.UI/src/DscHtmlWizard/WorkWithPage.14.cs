/*
 * Drives the "Work with" step of the HTML wizard. The page exposes the option lists its HTML
 * offers, and the nested JavaScript-callable methods respond to each change: they update Result,
 * sometimes also global generator settings, and then re-render the preview. Each callback
 * validates its argument and returns early when the value is unknown or unchanged; otherwise it
 * writes the new value and calls UpdatePreview. Layout sets are tracked by a one-based number,
 * CurrentWorkWithNo, while the theme uses zero-based indexes, so each crossing adds or subtracts
 * one. OnActivate selects the initial layout set and draws the first preview that the callbacks
 * later rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using GarmeLin.GarroTix;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class WorkWithPage: Page
	{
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
		/// CheckMasterPage runs first so Result is prepared before a layout set is chosen. The
		/// selected set's zero-based index is then shifted to one-based (index 2 becomes 3), and
		/// SetWebLayoutSet shifts it back to load that same set and render the preview before the
		/// base activation runs.
		/// </summary>
		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);
			JavascriptMethodsClass.SetWebLayoutSet(((DscTheme)Result.DscTheme).GetWebLayoutSetIndex(Result.SelectedWebLayoutSet) + 1);
			base.OnActivate();
		}
		
		/// <summary>
		/// Names of the action layout values, used to fill the position choices and, by
		/// InsertPositionChanged, to reject values not in the list; the update/delete and
		/// export/report lists come from the same type.
		/// </summary>
		public IEnumerable<string> InsertActionPositions
		{
			get
			{
				return EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue));
			}
		}
		
		public IEnumerable<string> UpdateDeletePositions
		{
			get
			{
				return EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue));
			}
		}
		
		public IEnumerable<string> ActionsInGridPositions
		{
			get
			{
				return EnumUtils.InStringClass(typeof(SettingsWWGridElement.ActionsLayoutValue));
			}
		}
		
		/// <summary>
		/// Unlike the lists around it, these are the enum's own member names, which
		/// ActionsInGridVisibilityChanged parses back with Enum.TryParse.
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
				return EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue));
			}
		}
		
		/// <summary>
		/// The strings returned here and by OverflowMenuPositions are parsed back by Enum.TryParse
		/// in FiltersLabelPositionChanged and OverflowMenuPositionChanged.
		/// </summary>
		public IEnumerable<string> FilterLabelsPositions
		{
			get
			{
				return EnumUtils.InEnum(typeof(DescriptionLayoutValue));
			}
		}
		
		public IEnumerable<string> OverflowMenuPositions
		{
			get
			{
				return EnumUtils.InEnum(typeof(OverflowMenuPositionEnum));
			}
		}
		
		private partial class JavascriptMethods: IJavascriptMethods
		{
			public string JsNamespace
			{
				get
				{
					return "ww";
				}
			}
			
			/// <summary>
			/// Setting Parent casts to WorkWithPage, so any other WebPage throws
			/// InvalidCastException; the callbacks rely on Page being this type for Result and the
			/// position lists.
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
			/// Takes a one-based number, so workWithNo 1 loads theme set 0. The order matters: the
			/// selected set is stored before its GridSampleLayout supplies the content placeholder
			/// object, stale sample components are cleared, and wait HTML fills the preview frame
			/// until UpdatePreview replaces it.
			/// </summary>
			public void SetWebLayoutSet(int workWithNo)
			{
				CurrentWorkWithNo = workWithNo;
				Page.Result.SelectedWebLayoutSet = ((DscTheme)Page.Result.DscTheme).GetWebLayoutSet(CurrentWorkWithNo - 1);
				Page.Result.PreviewProvider.ObjectInContentPlaceHolder = Page.Result.SelectedWebLayoutSet.GridSampleLayout.Get(Context.Model);
				Page.Result.PreviewProvider.ClearSampleComponents();
				Page.SetWaitHtml(Page.PreviewFrame);
				UpdatePreview();
			}
			/// <summary>
			/// Recomputes control enablement and the preview's standard actions from current state,
			/// then renders. Actions are added or removed before GetPreviewHtml so the HTML
			/// reflects them. Export/report positions are enabled when export is on or reports
			/// default on; record count needs both a record-count textblock in the layout and the
			/// grid's page-count setting.
			/// </summary>
			private void UpdatePreview()
			{
				Page.SetEnable("ExportReportPositions", Page.Result.LayoutItems.exportEnabled.Value || GarroTixSettings.Instance.StandardActions.Report.DefaultMode);
				Page.SetEnable("ShowRecordCount", Page.Result.LayoutObject.HasRecordCountTextblock && GarroTixSettings.Instance.Grid.WorkWithGrid.DisplayPageCount);
				Page.SetEnable("ShowGenericFilter", Page.Result.LayoutObject.SupportsGenericFilters);
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Insert.DefaultMode, "Insert");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Update.DefaultMode, "Update");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Delete.DefaultMode, "Delete");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Display.DefaultMode, "Display");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Report.DefaultMode, "Report");
				AddRemoveAction(GlobalSettings.ExportStandardAction.DefaultMode, "Export");
				Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
			}
			
			/// <summary>
			/// Adds the named action when test is true and removes it otherwise, so each call
			/// leaves the preview in step with the flag.
			/// </summary>
			private void AddRemoveAction(bool test, string actionName)
			{
				if ( test )
				{
					Page.Result.LayoutPreviewProvider.AddAction(actionName);
				}
				else
				{
					Page.Result.LayoutPreviewProvider.RemoveAction(actionName);
				}
			}
			
			/// <summary>
			/// Maps a description to its one-based number; if the lookup returned -1, the resulting
			/// 0 would be rejected by the overload's range check.
			/// </summary>
			public void LayoutSetChanged(string layoutDescription)
			{
				LayoutSetChanged(((DscTheme)Page.Result.DscTheme).GetWebLayoutSetIndex(layoutDescription) + 1);
			}
			
			/// <summary>
			/// Ignores the current number and anything outside 1 to the count of actual layout
			/// sets. With three sets, 0 and 4 both return without change, while 2 (if not current)
			/// reloads through SetWebLayoutSet.
			/// </summary>
			public void LayoutSetChanged(int currentWorkWithNo)
			{
				if ( currentWorkWithNo == CurrentWorkWithNo )
				{
					return;
				}
				if ( currentWorkWithNo < 1 )
				{
					return;
				}
				if ( currentWorkWithNo > ((DscTheme)Page.Result.DscTheme).ActualWebLayoutSets.Count )
				{
					return;
				}
				SetWebLayoutSet(currentWorkWithNo);
			}
			
			/// <summary>
			/// Like the toggles below, returns early when the value is unchanged, so the preview is
			/// not rebuilt needlessly.
			/// </summary>
			public void ShowPanelTitleChanged(bool value)
			{
				if ( Page.Result.LayoutItems.showPanelTitle.Value == value )
				{
					return;
				}
				Page.Result.LayoutItems.showPanelTitle.Value = value;
				UpdatePreview();
			}
			
			public void InsertPositionChanged(string position)
			{
				// FirstOrDefault yields null both when nothing matches and when position is null,
				// so unknown and null positions are ignored.
				if ( Page.InsertActionPositions.FirstOrDefault(x => x == position) == null)
				{
					return;
				}
				if ( Page.Result.LayoutItems.insertPosition.Value == position )
				{
					return;
				}
				Page.Result.LayoutItems.insertPosition.Value = position;
				// Besides Result, the chosen position is written into a global settings singleton,
				// so the change reaches state outside this wizard.
				GarmeLin.RaltaVio.RaltaVioSettings.Instance.StandardActions.Insert.Layout = Page.Result.LayoutItems.insertPosition.Value;
				UpdatePreview();
			}
			
			public void UpdateDeletePositionChanged(string position)
			{
				if ( Page.UpdateDeletePositions.FirstOrDefault(x => x == position) == null)
				{
					return;
				}
				if ( Page.Result.LayoutItems.updatePosition.Value == position )
				{
					return;
				}
				Page.Result.LayoutItems.updatePosition.Value = position;
				// The update/delete position is stored in the Delete action's layout setting.
				GarroTixSettings.Instance.StandardActions.Delete.Layout = Page.Result.LayoutItems.updatePosition.Value;
				UpdatePreview();
			}
			
			public void ExportReportPositionChanged(string position)
			{
				if ( Page.ExportReportPositions.FirstOrDefault(x => x == position) == null)
				{
					return;
				}
				if ( Page.Result.LayoutItems.exportPosition.Value == position )
				{
					return;
				}
				Page.Result.LayoutItems.exportPosition.Value = position;
				GarroTixSettings.Instance.StandardActions.Report.Layout = Page.Result.LayoutItems.exportPosition.Value;
				UpdatePreview();
			}
			
			public void ActionsInGridPositionChanged(string position)
			{
				if ( Page.ActionsInGridPositions.FirstOrDefault(x => x == position) == null)
				{
					return;
				}
				if ( Page.Result.LayoutItems.actionsInGridPosition.Value == position )
				{
					return;
				}
				Page.Result.LayoutItems.actionsInGridPosition.Value = position;
				GarroTixSettings.Instance.Grid.SubWorkWithGrid.ActionsLayout = Page.Result.LayoutItems.actionsInGridPosition.Value;
				UpdatePreview();
			}
			
			public void ActionsInGridVisibilityChanged(string position)
			{
				GridActionsVisibility act;
				// Enum.TryParse also accepts numeric strings, so "7" parses even if no member has
				// that value; member names are matched case-sensitively.
				if ( !Enum.TryParse(position, out act) )
				{
					return;
				}
				if (Page.Result.LayoutItems.actionsInGridVisibility.Value == act)
				{
					return;
				}
				Page.Result.LayoutItems.actionsInGridVisibility.Value = act;
				UpdatePreview();
			}
			
			public void OverflowMenuPositionChanged(string position)
			{
				OverflowMenuPositionEnum act;
				if ( !Enum.TryParse(position, out act) )
				{
					return;
				}
				if ( Page.Result.LayoutItems.overflowPosition.Value == act )
				{
					return;
				}
				Page.Result.LayoutItems.overflowPosition.Value = act;
				UpdatePreview();
			}
			
			public void FiltersLabelPositionChanged(string position)
			{
				DescriptionLayoutValue act;
				if ( !Enum.TryParse(position, out act) )
				{
					return;
				}
				if ( Page.Result.LayoutItems.filterLabelPosition.Value == act )
				{
					return;
				}
				Page.Result.LayoutItems.filterLabelPosition.Value = act;
				// Stored in the designer settings as the enum member's name text.
				WebPanelDesignerSettings.Instance.FilterDescriptionLayout = Page.Result.LayoutItems.filterLabelPosition.Value.ToString();
				UpdatePreview();
			}
			
			public void DisplayEnabledClicked(bool value)
			{
				if ( Page.Result.LayoutItems.displayActionEnabled.Value == value )
				{
					return;
				}
				Page.Result.LayoutItems.displayActionEnabled.Value = value;
				UpdatePreview();
			}
			
			public void ExportEnabledClicked(bool value)
			{
				if ( Page.Result.LayoutItems.exportEnabled.Value == value )
				{
					return;
				}
				Page.Result.LayoutItems.exportEnabled.Value = value;
				UpdatePreview();
			}
			
			public void ReportEnabledClicked(bool value)
			{
				if ( Page.Result.LayoutItems.reportEnabled.Value == value )
				{
					return;
				}
				Page.Result.LayoutItems.reportEnabled.Value = value;
				UpdatePreview();
			}
			
			public void ColumnSelectionEnabledClicked(bool value)
			{
				if ( Page.Result.LayoutItems.columnSelectionEnabled.Value == value )
				{
					return;
				}
				Page.Result.LayoutItems.columnSelectionEnabled.Value = value;
				UpdatePreview();
			}
			
			/// <summary>
			/// The unchanged check reads Result.showRowsPerPage, while the value copied into both
			/// settings singletons is the rows-per-page layout item.
			/// </summary>
			public void ShowRowsPerPageClicked(bool value)
			{
				if (Page.Result.showRowsPerPage == value)
				{
					return;
				}
				Page.Result.showRowsPerPage = value;
				WebPanelDesignerSettings.Instance.PageDefaultOptions = Page.Result.LayoutItems.rowsPerPage.Value;
				GarmeLin.RaltaVio.RaltaVioSettings.Instance.Grid.PageDefaultOptions = Page.Result.LayoutItems.rowsPerPage.Value;
				UpdatePreview();
			}
			
			public void ShowPageCountClicked(bool value)
			{
				if ( Page.Result.LayoutItems.showPageCount.Value == value )
				{
					return;
				}
				Page.Result.LayoutItems.showPageCount.Value = value;
				UpdatePreview();
			}
			
			public void ShowRecordCountClicked(bool value)
			{
				if ( Page.Result.LayoutItems.showRecordCount.Value == value )
				{
					return;
				}
				Page.Result.LayoutItems.showRecordCount.Value = value;
				UpdatePreview();
			}
			
			public void ShowGenericFilterClicked(bool value)
			{
				if ( Page.Result.LayoutItems.showGenericFilter.Value == value )
				{
					return;
				}
				Page.Result.LayoutItems.showGenericFilter.Value = value;
				UpdatePreview();
			}
		}
	}
}
