/*
 * Runs the wizard's "Work with" page: the option lists for its selectors come from enum names, and
 * the nested JavascriptMethods object, published to the page under the "ww" namespace, receives
 * its change events. Each handler checks its input, stores the new value in the shared Result
 * layout items (some also in global pattern or designer settings) and calls UpdatePreview only
 * when the value really changed. UpdatePreview refreshes which dependent controls are enabled,
 * syncs the standard actions in the layout preview and re-renders the preview frame. Web layout
 * sets are addressed by a 1-based number, one more than their index in the theme.
 */
using LanviRa.Utils;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils.DesignSystemCfg;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Resolvers;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class WorkWithPage : LanviRa.Utils.UI.HtmlWizard.Page
	{
		#region Properties

		public override string Description { get { return "Work with"; } }

		public override string Html { get { return WorkWithPageHtml.Html; } }

		#endregion

		#region Methods

		/// <summary>
		/// Seeds the script side with the selected layout set before the base activation runs, so
		/// the preview is built for that set.
		/// </summary>
		public override void OnActivate()
		{
			// The layout set index is turned into a 1-based number here; SetWebLayoutSet subtracts
			// one again, e.g. index 0 becomes number 1 and resolves back to GetWebLayoutSet(0).
			Helpers.CheckMasterPage(Result);
			((JavascriptMethods)JavascriptMethodsClass).SetWebLayoutSet(Result.DscTheme.GetWebLayoutSetIndex(Result.SelectedWebLayoutSet) + 1);
			base.OnActivate();
		}

		/// <summary>
		/// Option lists are the names from these enum types; the *Changed handlers below accept a
		/// position only if it appears in the matching list.
		/// </summary>
		public IEnumerable<string> InsertActionPositions { get { return EnumUtils.InStringClass(typeof(GarmeLin.GarroTix.SettingsActionElement.LayoutValue)); } }

		public IEnumerable<string> UpdateDeletePositions { get { return EnumUtils.InStringClass(typeof(GarmeLin.GarroTix.SettingsActionElement.LayoutValue)); } }

		public IEnumerable<string> ActionsInGridPositions { get { return EnumUtils.InStringClass(typeof(GarmeLin.GarroTix.SettingsWWGridElement.ActionsLayoutValue)); } }

		/// <summary>
		/// Unlike the other lists, this one uses plain Enum.GetNames, which matches what
		/// ActionsInGridVisibilityChanged parses with Enum.TryParse.
		/// </summary>
		public IEnumerable<string> ActionsInGridVisibility { get { return Enum.GetNames(typeof(GridActionsVisibility)); } }

		public IEnumerable<string> ExportReportPositions { get { return EnumUtils.InStringClass(typeof(GarmeLin.GarroTix.SettingsActionElement.LayoutValue)); } }

		public IEnumerable<string> FilterLabelsPositions { get { return EnumUtils.InEnum(typeof(DescriptionLayoutValue)); } }

		#endregion

		private partial class JavascriptMethods : LanviRa.Utils.UI.Controls.WebPage.IJavascriptMethods
		{
			#region Properties

			public string JsNamespace { get { return "ww"; } }

			WorkWithPage Page;
			/// <summary>
			/// The page hands itself in through this setter, and every method below reads
			/// Page.Result, so it must be set before any handler is called.
			/// </summary>
			public LanviRa.Utils.UI.Controls.WebPage Parent { set { Page = (WorkWithPage)(object)value; } }

			#endregion

			#region Methods

			/// <summary>
			/// Changes the active layout set without comparing it to the current one; callers such
			/// as LayoutSetChanged(int) do the range and duplicate checks.
			/// </summary>
			public void SetWebLayoutSet(int workWithNo)
			{
				CurrentWorkWithNo = workWithNo;
				Page.Result.SelectedWebLayoutSet = Page.Result.DscTheme.GetWebLayoutSet(CurrentWorkWithNo - 1);
				// The preview's content object is taken from the set's grid sample layout,
				// resolved against the current model.
				Page.Result.PreviewProvider.ObjectInContentPlaceHolder = (WebPanel)Page.Result.SelectedWebLayoutSet.GridSampleLayout.Get(LanviRa.Utils.Context.Model);
				// Sample components from the previous layout set are dropped so they do not show
				// in the new preview.
				Page.Result.PreviewProvider.ClearSampleComponents();
				// A waiting placeholder fills the frame until UpdatePreview writes the rendered
				// HTML.
				Page.SetWaitHtml(Page.PreviewFrame);
				UpdatePreview();
			}

			/// <summary>
			/// Every handler that changes a value ends here, so the preview always reflects the
			/// full current state, not just the last change.
			/// </summary>
			void UpdatePreview()
			{
				// The export/report position selector stays enabled if export is switched on in
				// the layout items or the report action's default mode is on.
				Page.SetEnable("ExportReportPositions", Page.Result.LayoutItems.exportEnabled.Value || Patterns.GarroTix.GarroTixSettings.Instance.StandardActions.Report.DefaultMode);
				Page.SetEnable("ShowRecordCount", Page.Result.LayoutObject.HasRecordCountTextblock && Patterns.GarroTix.GarroTixSettings.Instance.Grid.WorkWithGrid.DisplayPageCount);
				Page.SetEnable("ShowGenericFilter", Page.Result.LayoutObject.SupportsGenericFilters);
				// Each standard action is added or removed by its default mode in the settings,
				// not by the page's own enabled flags.
				AddRemoveAction(Patterns.GarroTix.GarroTixSettings.Instance.StandardActions.Insert.DefaultMode, "Insert");
				AddRemoveAction(Patterns.GarroTix.GarroTixSettings.Instance.StandardActions.Update.DefaultMode, "Update");
				AddRemoveAction(Patterns.GarroTix.GarroTixSettings.Instance.StandardActions.Delete.DefaultMode, "Delete");
				AddRemoveAction(Patterns.GarroTix.GarroTixSettings.Instance.StandardActions.Display.DefaultMode, "Display");
				AddRemoveAction(Patterns.GarroTix.GarroTixSettings.Instance.StandardActions.Report.DefaultMode, "Report");
				AddRemoveAction(Patterns.GarroTix.GlobalSettings.ExportStandardAction.DefaultMode, "Export");
				// Runs after the action updates so the generated HTML includes them.
				Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
			}

			void AddRemoveAction(bool test, string actionName)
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
			/// The description is mapped to a 1-based number; an index of -1 would become 0 and be
			/// rejected by the range check in LayoutSetChanged(int).
			/// </summary>
			public void LayoutSetChanged(string layoutDescription)
			{
				LayoutSetChanged(Page.Result.DscTheme.GetWebLayoutSetIndex(layoutDescription) + 1);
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
				// A null or unknown position matches no list entry, so FirstOrDefault yields null
				// and the event is ignored.
				if (Page.InsertActionPositions.FirstOrDefault(x => x == position) == null)
				{
					return;
				}
				// Repeating the current value does nothing, so an echoed event does not re-render
				// the preview.
				if (Page.Result.LayoutItems.insertPosition.Value != position)
				{
					Page.Result.LayoutItems.insertPosition.Value = position;
					// Besides the layout item, the chosen position is written into the global
					// pattern settings, so it affects more than this preview.
					Patterns.RaltaVio.RaltaVioSettings.Instance.StandardActions.Insert.Layout = Page.Result.LayoutItems.insertPosition.Value;
					UpdatePreview();
				}
			}

			public void UpdateDeletePositionChanged(string position)
			{
				if (Page.UpdateDeletePositions.FirstOrDefault(x => x == position) == null)
				{
					return;
				}
				if (Page.Result.LayoutItems.updatePosition.Value != position)
				{
					Page.Result.LayoutItems.updatePosition.Value = position;
					Patterns.GarroTix.GarroTixSettings.Instance.StandardActions.Delete.Layout = Page.Result.LayoutItems.updatePosition.Value;
					UpdatePreview();
				}
			}

			public void ExportReportPositionChanged(string position)
			{
				if (Page.ExportReportPositions.FirstOrDefault(x => x == position) == null)
				{
					return;
				}
				if (Page.Result.LayoutItems.exportPosition.Value != position)
				{
					Page.Result.LayoutItems.exportPosition.Value = position;
					Patterns.GarroTix.GarroTixSettings.Instance.StandardActions.Report.Layout = Page.Result.LayoutItems.exportPosition.Value;
					UpdatePreview();
				}
			}

			public void ActionsInGridPositionChanged(string position)
			{
				if (Page.ActionsInGridPositions.FirstOrDefault(x => x == position) == null)
				{
					return;
				}
				if (Page.Result.LayoutItems.actionsInGridPosition.Value != position)
				{
					Page.Result.LayoutItems.actionsInGridPosition.Value = position;
					UpdatePreview();
				}
			}

			public void ActionsInGridVisibilityChanged(string position)
			{
				GridActionsVisibility value;
				// Names that do not parse as GridActionsVisibility are ignored and the stored
				// value stays as it was.
				if (!Enum.TryParse(position, out value))
				{
					return;
				}
				if (Page.Result.LayoutItems.actionsInGridVisibility.Value != value)
				{
					Page.Result.LayoutItems.actionsInGridVisibility.Value = value;
					UpdatePreview();
				}
			}

			public void FiltersLabelPositionChanged(string position)
			{
				DescriptionLayoutValue value;
				if (!Enum.TryParse(position, out value))
				{
					return;
				}
				if (Page.Result.LayoutItems.filterLabelPosition.Value != value)
				{
					Page.Result.LayoutItems.filterLabelPosition.Value = value;
					// The filter label layout is also stored as a string in the web panel designer
					// settings, using the enum value's name.
					Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings.Instance.FilterDescriptionLayout = Page.Result.LayoutItems.filterLabelPosition.Value.ToString();
					UpdatePreview();
				}
			}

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
			/// This compares and sets the Result flag itself, while the value copied into both
			/// global settings is the rows-per-page layout item.
			/// </summary>
			public void ShowRowsPerPageClicked(bool value)
			{
				if (Page.Result.showRowsPerPage != value)
				{
					Page.Result.showRowsPerPage = value;
					Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings.Instance.PageDefaultOptions = Page.Result.LayoutItems.rowsPerPage.Value;
					Patterns.RaltaVio.RaltaVioSettings.Instance.Grid.PageDefaultOptions = Page.Result.LayoutItems.rowsPerPage.Value;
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
			/// Accepts numbers from 1 to the count of actual web layout sets; the current number,
			/// values below 1 and values above the count leave everything unchanged.
			/// </summary>
			public void LayoutSetChanged(int currentWorkWithNo)
			{
				if (currentWorkWithNo == CurrentWorkWithNo)
					return;
				if (currentWorkWithNo < 1)
				{
					return;
				}
				else if (currentWorkWithNo <= Page.Result.DscTheme.ActualWebLayoutSets.Count)
				{
					// With 3 sets, number 3 selects index 2, while 4 falls outside the range and
					// nothing happens.
					SetWebLayoutSet(currentWorkWithNo);
				}
			}
			#endregion
		}
	}
}
