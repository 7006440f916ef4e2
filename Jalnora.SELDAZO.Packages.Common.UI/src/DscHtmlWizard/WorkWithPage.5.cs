/*
 * Runs a wizard page where the user picks a web layout set and adjusts grid and action layout
 * options, with each choice written into Result and the preview rebuilt. The public option lists
 * fill the page's selection controls. The nested JavascriptMethods class, exposed to script under
 * the "ww" namespace, receives the change callbacks. Each handler writes only when the value
 * actually differs, and position handlers also require the value to be in the matching list. It
 * then calls UpdatePreview, which recomputes control enablement, syncs the standard actions and
 * re-renders the preview. Layout set numbers are 1-based on the script side but 0-based in the
 * theme.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Resolvers;
using GarmeLin.GarroTix;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.KBUtilities.DesignSystemConfiguration;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class WorkWithPage : Page
	{
		public override string Description { get => "Work with"; }

		public override string Html { get => WorkWithPageHtml.Html; }

		public override void OnActivate()
		{
			// The next call converts the selected set's 0-based theme index to the 1-based number
			// SetWebLayoutSet expects, so a set at index 0 is sent as 1.
			Helpers.CheckMasterPage(Result);

			((JavascriptMethods)JavascriptMethodsClass).SetWebLayoutSet(Result.DscTheme.GetWebLayoutSetIndex(Result.SelectedWebLayoutSet) + 1);

			base.OnActivate();
		}

		/// <summary>
		/// Insert, update/delete and export/report positions all come from the same LayoutValue
		/// type, so the three lists offer identical choices.
		/// </summary>
		public IEnumerable<string> InsertActionPositions => EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue));

		public IEnumerable<string> UpdateDeletePositions => EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue));

		public IEnumerable<string> ActionsInGridPositions => EnumUtils.InStringClass(typeof(SettingsWWGridElement.ActionsLayoutValue));

		/// <summary>
		/// These are raw enum names, which ActionsInGridVisibilityChanged parses back with
		/// Enum.TryParse.
		/// </summary>
		public IEnumerable<string> ActionsInGridVisibility => Enum.GetNames(typeof(GridActionsVisibility));

		public IEnumerable<string> ExportReportPositions => EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue));

		public IEnumerable<string> FilterLabelsPositions => EnumUtils.InEnum(typeof(DescriptionLayoutValue));

		public IEnumerable<string> OverflowMenuPositions => EnumUtils.InEnum(typeof(OverflowMenuPositionEnum));

		private partial class JavascriptMethods : WebPage.IJavascriptMethods
		{
			public string JsNamespace => "ww";

			/// <summary>
			/// The setter casts to WorkWithPage, so assigning any other WebPage type throws
			/// InvalidCastException.
			/// </summary>
			public WebPage Parent
			{
				get => Page;
				set => Page = (WorkWithPage)value;
			}

			/// <summary>
			/// Takes a 1-based number, for example 2 selects theme index 1, and resets the
			/// preview's content object and sample components before showing the wait HTML and
			/// re-rendering.
			/// </summary>
			public void SetWebLayoutSet(int workWithNo)
			{
				CurrentWorkWithNo = workWithNo;
				Page.Result.SelectedWebLayoutSet = Page.Result.DscTheme.GetWebLayoutSet(CurrentWorkWithNo - 1);
				Page.Result.PreviewProvider.ObjectInContentPlaceHolder = Page.Result.SelectedWebLayoutSet.GridSampleLayout.Get(Context.Model);
				Page.Result.PreviewProvider.ClearSampleComponents();
				Page.SetWaitHtml(Page.PreviewFrame);
				UpdatePreview();
			}

			/// <summary>
			/// Action presence follows the global StandardActions DefaultMode settings rather than
			/// the per-wizard flags. The preview HTML is set last so it reflects every enablement
			/// and action change made above it.
			/// </summary>
			private void UpdatePreview()
			{
				// Export/report positions stay editable if export is enabled in this wizard or if
				// the global report default mode is on.
				Page.SetEnable("ExportReportPositions", Page.Result.LayoutItems.exportEnabled.Value || GarroTixSettings.Instance.StandardActions.Report.DefaultMode);
				Page.SetEnable("ShowRecordCount", Page.Result.LayoutObject.HasRecordCountTextblock && GarroTixSettings.Instance.Grid.WorkWithGrid.DisplayPageCount);
				Page.SetEnable("ShowGenericFilter", Page.Result.LayoutObject.SupportsGenericFilters);
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Insert.DefaultMode, "Insert");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Update.DefaultMode, "Update");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Delete.DefaultMode, "Delete");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Display.DefaultMode, "Display");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Report.DefaultMode, "Report");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Export.DefaultMode, "Export");
				Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
			}

			/// <summary>
			/// Adds the named action to the preview when the test holds and removes it otherwise,
			/// so calling it on every refresh keeps the preview in step with the settings.
			/// </summary>
			private void AddRemoveAction(bool test, string actionName)
			{
				if (test)
				    Page.Result.LayoutPreviewProvider.AddAction(actionName);
				else
					Page.Result.LayoutPreviewProvider.RemoveAction(actionName);
			}

			/// <summary>
			/// Maps a description to its 1-based number. If the index lookup returned -1, the
			/// result would be 0, which the int overload's range check ignores.
			/// </summary>
			public void LayoutSetChanged(string layoutDescription) => LayoutSetChanged(Page.Result.DscTheme.GetWebLayoutSetIndex(layoutDescription) + 1);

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
				// FirstOrDefault returns null when the position is not in the list, so unknown
				// values are dropped, and a null position is always rejected.
				if (Page.Result.LayoutItems.insertPosition.Value != position && Page.InsertActionPositions.FirstOrDefault(x => x == position) != null)
				{
					Page.Result.LayoutItems.insertPosition.Value = position;
					UpdatePreview();
				}
			}

			public void UpdateDeletePositionChanged(string position)
			{
				if (Page.Result.LayoutItems.updatePosition.Value != position && Page.UpdateDeletePositions.FirstOrDefault(x => x == position) != null)
				{
					Page.Result.LayoutItems.updatePosition.Value = position;
					UpdatePreview();
				}
			}

			public void ExportReportPositionChanged(string position)
			{
				if (Page.Result.LayoutItems.exportPosition.Value != position && Page.ExportReportPositions.FirstOrDefault(x => x == position) != null)
				{
					Page.Result.LayoutItems.exportPosition.Value = position;
					UpdatePreview();
				}
			}

			public void ActionsInGridPositionChanged(string position)
			{
				if (Page.Result.LayoutItems.actionsInGridPosition.Value != position && Page.ActionsInGridPositions.FirstOrDefault(x => x == position) != null)
				{
					Page.Result.LayoutItems.actionsInGridPosition.Value = position;
					UpdatePreview();
				}
			}

			/// <summary>
			/// Unparseable text is ignored. Enum.TryParse also accepts numeric strings, so "1" maps
			/// to whichever member has that value.
			/// </summary>
			public void ActionsInGridVisibilityChanged(string position)
			{
				if (Enum.TryParse(position, out GridActionsVisibility popup))
				{
					if (Page.Result.LayoutItems.actionsInGridVisibility.Value != popup)
					{
						Page.Result.LayoutItems.actionsInGridVisibility.Value = popup;
						UpdatePreview();
					}
				}
			}

			public void OverflowMenuPositionChanged(string position)
			{
				if (Enum.TryParse(position, out OverflowMenuPositionEnum popup))
				{
					if (Page.Result.LayoutItems.overflowPosition.Value != popup)
					{
						Page.Result.LayoutItems.overflowPosition.Value = popup;
						UpdatePreview();
					}
				}
			}

			public void FiltersLabelPositionChanged(string position)
			{
				if (Enum.TryParse(position, out DescriptionLayoutValue label))
				{
					if (Page.Result.LayoutItems.filterLabelPosition.Value != label)
					{
						Page.Result.LayoutItems.filterLabelPosition.Value = label;
						UpdatePreview();
					}
				}
			}

			/// <summary>
			/// Like the other toggle handlers, this one skips the write and the preview rebuild
			/// when the value is unchanged, so repeated clicks with the same state cost nothing.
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

			/// <summary>
			/// This flag is stored directly on Result rather than in LayoutItems.
			/// </summary>
			public void ShowRowsPerPageClicked(bool value)
			{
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

			/// <summary>
			/// Applies a 1-based layout set number coming from script or from the description
			/// overload.
			/// </summary>
			public void LayoutSetChanged(int currentWorkWithNo)
			{
				// Only 1 through Count is valid, so with three sets both 0 and 4 are ignored.
				if (currentWorkWithNo < 1 || currentWorkWithNo > Page.Result.DscTheme.ActualWebLayoutSets.Count)
				{
					return;
				}

				// Reselecting the current set does nothing, which avoids clearing sample
				// components and rebuilding the preview needlessly.
				if (currentWorkWithNo != CurrentWorkWithNo)
				{
					SetWebLayoutSet(currentWorkWithNo);
				}
			}
		}
	}
}
