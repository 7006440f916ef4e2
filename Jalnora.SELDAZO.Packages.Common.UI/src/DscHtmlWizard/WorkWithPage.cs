/*
 * Backs the "Work with" wizard page, whose HTML comes from WorkWithPageHtml and whose script calls
 * arrive in the nested JavascriptMethods under the "ww" namespace. Each change handler checks the
 * incoming value against the allowed names, writes it into Result only when it differs, and then
 * rebuilds the preview. Layout sets are addressed by a 1-based number, while DscTheme indexes are
 * zero-based, so every crossing between the two adds or subtracts one. Activating the page
 * reselects the current layout set, which refreshes the whole preview.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Resolvers;
using GarmeLin.GarroTix;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI.Controls;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class WorkWithPage : Page
	{
		private readonly WorkWithPageHtml WorkWithPageHtml;
		private readonly JavascriptMethods JavascriptMethodsClass;

		/// <summary>
		/// The cast at 150 relies on the base exposing the same JavascriptMethods object passed in
		/// here.
		/// </summary>
		public WorkWithPage(State result) : base(result, new JavascriptMethods())
		{
			WorkWithPageHtml = new WorkWithPageHtml(this);
			JavascriptMethodsClass = (JavascriptMethods)base.JavascriptMethodsClass;
		}

		public override string Description => "Work with";

		public override string Html => WorkWithPageHtml.Html;

		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);
			// Converts the zero-based index to the 1-based number. For example, index 0 becomes 1,
			// and SetWebLayoutSet calls GetWebLayoutSet(0). Calling SetWebLayoutSet directly skips
			// LayoutSetChanged's equality check, so activation always rebuilds the preview.
			JavascriptMethodsClass.SetWebLayoutSet(Result.DscTheme.GetWebLayoutSetIndex(Result.SelectedWebLayoutSet)+1);
			base.OnActivate();
		}

		/// <summary>
		/// These lists are the sets that the matching change handlers validate incoming positions
		/// against. Three of them share the same SettingsActionElement.LayoutValue names.
		/// </summary>
		public IEnumerable<string> InsertActionPositions => EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue));

		public IEnumerable<string> UpdateDeletePositions => EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue));

		public IEnumerable<string> ActionsInGridPositions => EnumUtils.InStringClass(typeof(SettingsWWGridElement.ActionsLayoutValue));

		public IEnumerable<string> ActionsInGridVisibility => Enum.GetNames(typeof(GridActionsVisibility));

		public IEnumerable<string> ExportReportPositions => EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue));

		public IEnumerable<string> FilterLabelsPositions => EnumUtils.InEnum(typeof(DescriptionLayoutValue));

		public IEnumerable<string> OverflowMenuPositions => EnumUtils.InEnum(typeof(OverflowMenuPositionEnum));


		class JavascriptMethods : WebPage.IJavascriptMethods
		{
			private WorkWithPage Page;
			/// <summary>
			/// A 1-based layout set number. The initial 0 matches no valid set, so the first
			/// LayoutSetChanged with any in-range number goes through.
			/// </summary>
			private int CurrentWorkWithNo = 0;

			public string JsNamespace => "ww";

			public WebPage Parent
			{
				get { return Page; }
				set { Page = (WorkWithPage)value; }
			}

			/// <summary>
			/// The order matters: the selected set must be stored before its GridSampleLayout is
			/// read. Old sample components are then cleared, and the wait HTML is shown before the
			/// slower preview rebuild.
			/// </summary>
			public void SetWebLayoutSet(int workWithNo)
			{
				CurrentWorkWithNo = workWithNo;
				Page.Result.SelectedWebLayoutSet = Page.Result.DscTheme.GetWebLayoutSet(CurrentWorkWithNo - 1);
				Page.Result.PreviewProvider.ObjectInContentPlaceHolder =
                    Page.Result.SelectedWebLayoutSet.GridSampleLayout.Get(Context.Model);
				Page.Result.PreviewProvider.ClearSampleComponents();
				Page.SetWaitHtml(Page.PreviewFrame);
				UpdatePreview();
			}

			private void UpdatePreview()
			{
				// Rebuilding recomputes which inputs are enabled, syncs the preview's action list,
				// and then renders the preview frame.
				GarroTixSettings settings = GarroTixSettings.Get(Context.Model);

				//Enable to disable objects for dependences
				Page.SetEnable("ExportReportPositions", Page.Result.LayoutItems.exportEnabled.Value || settings.StandardActions.Report.DefaultMode);
				Page.SetEnable("ShowRecordCount", Page.Result.LayoutObject.HasRecordCountTextblock && settings.Grid.WorkWithGrid.DisplayPageCount);
				Page.SetEnable("ShowGenericFilter", (Page.Result.LayoutObject).SupportsGenericFilters);

				// Whether each standard action appears in the preview depends on its DefaultMode
				// in the model settings, not on the LayoutItems toggles.
				AddRemoveAction(settings.StandardActions.Insert.DefaultMode, "Insert");
				AddRemoveAction(settings.StandardActions.Update.DefaultMode, "Update");
				AddRemoveAction(settings.StandardActions.Delete.DefaultMode, "Delete");
				AddRemoveAction(settings.StandardActions.Display.DefaultMode, "Display");
				AddRemoveAction(settings.StandardActions.Report.DefaultMode, "Report");
				AddRemoveAction(settings.StandardActions.Export.DefaultMode, "Export");
				Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
			}

			private void AddRemoveAction(bool add, string actionName)
			{
				if (add)
					Page.Result.LayoutPreviewProvider.AddAction(actionName);
				else
					Page.Result.LayoutPreviewProvider.RemoveAction(actionName);
			}

			/// <summary>
			/// Maps a description to the 1-based number. The range check in the int overload
			/// rejects any result outside 1 to the number of sets.
			/// </summary>
			public void LayoutSetChanged(string layoutDescription) => LayoutSetChanged(Page.Result.DscTheme.GetWebLayoutSetIndex(layoutDescription)+1);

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
				// A null or unlisted position finds no match and is ignored. An unchanged value is
				// also skipped, so the preview is not rebuilt for nothing.
				if (Page.InsertActionPositions.FirstOrDefault(x => x == position) != null)
				{
					if (Page.Result.LayoutItems.insertPosition.Value != position)
					{
						Page.Result.LayoutItems.insertPosition.Value = position;
						UpdatePreview();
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
				}
			}

			public void ActionsInGridVisibilityChanged(string position)
			{
				// Enum.TryParse also accepts numeric strings, such as "1". These are not checked
				// against the names offered in ActionsInGridVisibility.
				if (Enum.TryParse<GridActionsVisibility>(position, out GridActionsVisibility newEnum))
				{
					if (Page.Result.LayoutItems.actionsInGridVisibility.Value != newEnum)
					{
						Page.Result.LayoutItems.actionsInGridVisibility.Value = newEnum;
						UpdatePreview();
					}
				}
			}

			public void OverflowMenuPositionChanged(string position)
			{
				if (Enum.TryParse<OverflowMenuPositionEnum>(position, out OverflowMenuPositionEnum newEnum))
				{
					if (Page.Result.LayoutItems.overflowPosition.Value != newEnum)
					{
						Page.Result.LayoutItems.overflowPosition.Value = newEnum;
						UpdatePreview();
					}
				}
			}

			public void FiltersLabelPositionChanged(string position)
			{
				if (Enum.TryParse<DescriptionLayoutValue>(position, out DescriptionLayoutValue newEnum))
				{
					if (Page.Result.LayoutItems.filterLabelPosition.Value != newEnum)
					{
						Page.Result.LayoutItems.filterLabelPosition.Value = newEnum;
						UpdatePreview();
					}
				}
			}

			/// <summary>
			/// Like the other toggles, this one writes and refreshes only when the value actually
			/// changes.
			/// </summary>
			public void DisplayEnabledClicked(bool value)
			{
				if (Page.Result.LayoutItems.displayActionEnabled.Value != value)
				{
					Page.Result.LayoutItems.displayActionEnabled.Value = value;
					UpdatePreview();
				}
			}

			public void ExportEnabledClicked(bool value)
			{
				if (Page.Result.LayoutItems.exportEnabled.Value != value)
				{
					Page.Result.LayoutItems.exportEnabled.Value = value;
					UpdatePreview();
				}
			}

			public void ReportEnabledClicked(bool value)
			{
				if (Page.Result.LayoutItems.reportEnabled.Value != value)
				{
					Page.Result.LayoutItems.reportEnabled.Value = value;
					UpdatePreview();
				}
			}

			public void ColumnSelectionEnabledClicked(bool value)
			{
				if (Page.Result.LayoutItems.columnSelectionEnabled.Value != value)
				{
					Page.Result.LayoutItems.columnSelectionEnabled.Value = value;
					UpdatePreview();
				}
			}

			public void ShowRowsPerPageClicked(bool value)
			{
				// Unlike the other toggles, this one is stored directly on Result rather than in a
				// LayoutItems entry.
				if (Page.Result.ShowRowsPerPage != value)
				{
					Page.Result.ShowRowsPerPage = value;
					UpdatePreview();
				}
			}

			public void ShowPageCountClicked(bool value)
			{
				if (Page.Result.LayoutItems.showPageCount.Value != value)
				{
					Page.Result.LayoutItems.showPageCount.Value = value;
					UpdatePreview();
				}
			}

			public void ShowRecordCountClicked(bool value)
			{
				if (Page.Result.LayoutItems.showRecordCount.Value != value)
				{
					Page.Result.LayoutItems.showRecordCount.Value = value;
					UpdatePreview();
				}
			}

			public void ShowGenericFilterClicked(bool value)
			{
				if (Page.Result.LayoutItems.showGenericFilter.Value != value)
				{
					Page.Result.LayoutItems.showGenericFilter.Value = value;
					UpdatePreview();
				}
			}

			public void LayoutSetChanged(int currentWorkWithNo)
            {
				// Rejects repeats and out-of-range numbers. With 3 sets and the current set at 2,
				// the values 0, 2 and 4 return early, while 1 and 3 switch sets.
				if (currentWorkWithNo == CurrentWorkWithNo || currentWorkWithNo < 1 || currentWorkWithNo > Page.Result.DscTheme.ActualWebLayoutSets.Count)
					return;
				SetWebLayoutSet(currentWorkWithNo);
			}
		}

    }
}
