/*
 * Drives the "Work with" wizard page, where the user picks a web layout set and work-with grid
 * options and sees an HTML preview re-rendered after each change. On activation the page checks
 * the master page and passes the selected layout set to the nested JavaScript handler, which
 * points the preview at that set's sample grid panel. Most handlers check the incoming value,
 * return early if it is unchanged, store it in Result.LayoutItems and sometimes in global settings
 * singletons, then call UpdatePreview. Page.Result and CurrentWorkWithNo are the state shared by
 * the handlers.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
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
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class WorkWithPage : Page
	{

		public override string Description
		{
			get { return "Work with"; }
		}

		public override string Html
		{
			get
			{
				return WorkWithPageHtml.Html;
			}
		}

		public override void OnActivate()
		{
			Helpers.CheckMasterPage(this.Result);
			// SetWebLayoutSet takes a number one higher than the theme index and subtracts one
			// again, so index 2 becomes 3 here and GetWebLayoutSet(2) there. Calling it directly
			// instead of LayoutSetChanged skips the same-number check, so activation always
			// rebuilds the preview.
			JavascriptMethodsClass.SetWebLayoutSet(this.Result.DscTheme.GetWebLayoutSetIndex(this.Result.SelectedWebLayoutSet) + 1);
			base.OnActivate();
		}

		/// <summary>
		/// Option lists for the dropdowns. The position handlers below also check incoming strings
		/// against these lists, so any value not listed here is ignored.
		/// </summary>
		public IEnumerable<string> InsertActionPositions
		{
			get { return EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue)); }
		}

		public IEnumerable<string> UpdateDeletePositions
		{
			get { return EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue)); }
		}

		public IEnumerable<string> ActionsInGridPositions
		{
			get { return EnumUtils.InStringClass(typeof(SettingsWWGridElement.ActionsLayoutValue)); }
		}

		public IEnumerable<string> ActionsInGridVisibility
		{
			// Uses the enum's member names, which Enum.TryParse in ActionsInGridVisibilityChanged
			// parses back into values.
			get { return Enum.GetNames(typeof(GridActionsVisibility)); }
		}

		public IEnumerable<string> ExportReportPositions
		{
			get { return EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue)); }
		}

		public IEnumerable<string> FilterLabelsPositions
		{
			get { return EnumUtils.InEnum(typeof(DescriptionLayoutValue)); }
		}

		public IEnumerable<string> OverflowMenuPositions
		{
			get { return EnumUtils.InEnum(typeof(OverflowMenuPositionEnum)); }
		}

		private partial class JavascriptMethods : WebPage.IJavascriptMethods
		{
			public string JsNamespace { get { return "ww"; } }
			/// <summary>
			/// The setter casts explicitly, so assigning a WebPage that is not a WorkWithPage
			/// throws InvalidCastException.
			/// </summary>
			public WebPage Parent
			{
				get
				{
					return (WebPage)this.Page;
				}
				set
				{
					this.Page = (WorkWithPage)value;
				}
			}

			/// <summary>
			/// Stores the 1-based number, resolves the layout set, and loads that set's sample grid
			/// web panel into the preview placeholder. Sample components left from the previous set
			/// are cleared before the preview is re-rendered.
			/// </summary>
			public void SetWebLayoutSet(int workWithNo)
			{
				this.CurrentWorkWithNo = workWithNo;
				this.Page.Result.SelectedWebLayoutSet = this.Page.Result.DscTheme.GetWebLayoutSet(this.CurrentWorkWithNo - 1);

				(this.Page.Result.PreviewProvider as LanviRaPreviewProvider).ObjectInContentPlaceHolder = (this.Page.Result.SelectedWebLayoutSet.GridSampleLayout.Get(Context.Model) as WebPanel);
				(this.Page.Result.PreviewProvider as LanviRaPreviewProvider).ClearSampleComponents();
				this.Page.SetWaitHtml(this.Page.PreviewFrame);
				UpdatePreview();
			}
			/// <summary>
			/// First recomputes which controls are enabled, then adds or removes each standard
			/// action from the preview according to its settings DefaultMode, and renders last so
			/// the HTML reflects all of these changes.
			/// </summary>
			private void UpdatePreview()
			{
				// The export/report position dropdown is enabled when export is switched on in
				// this wizard or the report action is on by default.
				this.Page.SetEnable("ExportReportPositions", this.Page.Result.LayoutItems.exportEnabled.Value || GarroTixSettings.Instance.StandardActions.Report.DefaultMode);
				this.Page.SetEnable("ShowRecordCount", this.Page.Result.LayoutObject.HasRecordCountTextblock && GarroTixSettings.Instance.Grid.WorkWithGrid.DisplayPageCount);
				this.Page.SetEnable("ShowGenericFilter", this.Page.Result.LayoutObject.SupportsGenericFilters);
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Insert.DefaultMode, "Insert");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Update.DefaultMode, "Update");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Delete.DefaultMode, "Delete");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Display.DefaultMode, "Display");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Report.DefaultMode, "Report");
				AddRemoveAction(GlobalSettings.ExportStandardAction.DefaultMode, "Export");
				this.Page.SetHtml(Helpers.GetPreviewHtml(this.Page.Result), this.Page.PreviewFrame);
			}
			/// <summary>
			/// Adds the named action to the preview when test is true and removes it otherwise.
			/// </summary>
			private void AddRemoveAction(bool test, string actionName)
			{
				if (test)
				{
					this.Page.Result.LayoutPreviewProvider.AddAction(actionName);
				}
				else
				{
					this.Page.Result.LayoutPreviewProvider.RemoveAction(actionName);
				}
			}

			public void LayoutSetChanged(string layoutDescription)
			{
				// Converts the description to the same 1-based number; the int overload then
				// applies its range and no-change checks.
				this.LayoutSetChanged(this.Page.Result.DscTheme.GetWebLayoutSetIndex(layoutDescription) + 1);
			}

			public void ShowPanelTitleChanged(bool value)
			{
				if (this.Page.Result.LayoutItems.showPanelTitle.Value != value)
				{
					this.Page.Result.LayoutItems.showPanelTitle.Value = value;
					UpdatePreview();
				}
			}

			public void InsertPositionChanged(string position)
			{
				// With string elements, FirstOrDefault returns null when nothing matches, so
				// unknown or null positions leave the state unchanged.
				if (this.Page.InsertActionPositions.FirstOrDefault(x => x == position) == null)
				{
					return;
				}
				// Skipping unchanged values avoids a needless preview rebuild when the UI reports
				// the current selection again.
				if (this.Page.Result.LayoutItems.insertPosition.Value != position)
				{
					this.Page.Result.LayoutItems.insertPosition.Value = position;
					// The new value is also copied into the RaltaVioSettings singleton's Insert
					// layout.
					GarmeLin.RaltaVio.RaltaVioSettings.Instance.StandardActions.Insert.Layout = this.Page.Result.LayoutItems.insertPosition.Value;
					UpdatePreview();
				}
			}

			public void UpdateDeletePositionChanged(string position)
			{
				if (this.Page.UpdateDeletePositions.FirstOrDefault(x => x == position) == null)
				{
					return;
				}
				if (this.Page.Result.LayoutItems.updatePosition.Value != position)
				{
					this.Page.Result.LayoutItems.updatePosition.Value = position;
					// The update/delete position is written to the Delete action's Layout in
					// GarroTixSettings.
					GarroTixSettings.Instance.StandardActions.Delete.Layout = this.Page.Result.LayoutItems.updatePosition.Value;
					UpdatePreview();
				}
			}

			public void ExportReportPositionChanged(string position)
			{
				if (this.Page.ExportReportPositions.FirstOrDefault(x => x == position) == null)
				{
					return;
				}
				if (this.Page.Result.LayoutItems.exportPosition.Value != position)
				{
					this.Page.Result.LayoutItems.exportPosition.Value = position;
					GarroTixSettings.Instance.StandardActions.Report.Layout = this.Page.Result.LayoutItems.exportPosition.Value;
					UpdatePreview();
				}
			}

			public void ActionsInGridPositionChanged(string position)
			{
				if (this.Page.ActionsInGridPositions.FirstOrDefault(x => x == position) == null)
				{
					return;
				}
				if (this.Page.Result.LayoutItems.actionsInGridPosition.Value != position)
				{
					this.Page.Result.LayoutItems.actionsInGridPosition.Value = position;
					// Stored as the SubWorkWithGrid actions layout in GarroTixSettings.
					GarroTixSettings.Instance.Grid.SubWorkWithGrid.ActionsLayout = this.Page.Result.LayoutItems.actionsInGridPosition.Value;
					UpdatePreview();
				}
			}

			public void ActionsInGridVisibilityChanged(string position)
			{
				GridActionsVisibility item;
				// Enum.TryParse matches names case-sensitively and also accepts numeric text. Text
				// that fails to parse is ignored.
				if (!Enum.TryParse(position, out item))
				{
					return;
				}
				if (this.Page.Result.LayoutItems.actionsInGridVisibility.Value != item)
				{
					this.Page.Result.LayoutItems.actionsInGridVisibility.Value = item;
					UpdatePreview();
				}
			}

			public void OverflowMenuPositionChanged(string position)
			{
				OverflowMenuPositionEnum item;
				if (!Enum.TryParse(position, out item))
				{
					return;
				}
				if (this.Page.Result.LayoutItems.overflowPosition.Value != item)
				{
					this.Page.Result.LayoutItems.overflowPosition.Value = item;
					UpdatePreview();
				}
			}

			public void FiltersLabelPositionChanged(string position)
			{
				DescriptionLayoutValue item;
				if (!Enum.TryParse(position, out item))
				{
					return;
				}
				if (this.Page.Result.LayoutItems.filterLabelPosition.Value != item)
				{
					this.Page.Result.LayoutItems.filterLabelPosition.Value = item;
					// The designer setting takes the enum member's name as a string.
					WebPanelDesignerSettings.Instance.FilterDescriptionLayout = this.Page.Result.LayoutItems.filterLabelPosition.Value.ToString();
					UpdatePreview();
				}
			}

			public void DisplayEnabledClicked(bool value)
			{
				if (this.Page.Result.LayoutItems.displayActionEnabled.Value != value)
				{
					this.Page.Result.LayoutItems.displayActionEnabled.Value = value;
					UpdatePreview();
				}
			}

			public void ExportEnabledClicked(bool value)
			{
				if (this.Page.Result.LayoutItems.exportEnabled.Value != value)
				{
					this.Page.Result.LayoutItems.exportEnabled.Value = value;
					UpdatePreview();
				}
			}

			public void ReportEnabledClicked(bool value)
			{
				if (this.Page.Result.LayoutItems.reportEnabled.Value != value)
				{
					this.Page.Result.LayoutItems.reportEnabled.Value = value;
					UpdatePreview();
				}
			}

			public void ColumnSelectionEnabledClicked(bool value)
			{
				if (this.Page.Result.LayoutItems.columnSelectionEnabled.Value != value)
				{
					this.Page.Result.LayoutItems.columnSelectionEnabled.Value = value;
					UpdatePreview();
				}
			}

			public void ShowRowsPerPageClicked(bool value)
			{
				// This flag lives on Result, not LayoutItems. Both cases, true and false, copy the
				// current rowsPerPage value into the designer and RaltaVio grid settings.
				if (this.Page.Result.showRowsPerPage != value)
				{
					this.Page.Result.showRowsPerPage = value;
					Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings.Instance.PageDefaultOptions = this.Page.Result.LayoutItems.rowsPerPage.Value;
					GarmeLin.RaltaVio.RaltaVioSettings.Instance.Grid.PageDefaultOptions = this.Page.Result.LayoutItems.rowsPerPage.Value;
					UpdatePreview();
				}

			}

			public void ShowPageCountClicked(bool value)
			{
				if (this.Page.Result.LayoutItems.showPageCount.Value != value)
				{
					this.Page.Result.LayoutItems.showPageCount.Value = value;
					UpdatePreview();
				}
			}

			public void ShowRecordCountClicked(bool value)
			{
				if (this.Page.Result.LayoutItems.showRecordCount.Value != value)
				{
					this.Page.Result.LayoutItems.showRecordCount.Value = value;
					UpdatePreview();
				}
			}

			public void ShowGenericFilterClicked(bool value)
			{
				if (this.Page.Result.LayoutItems.showGenericFilter.Value != value)
				{
					this.Page.Result.LayoutItems.showGenericFilter.Value = value;
					UpdatePreview();
				}
			}

			/// <summary>
			/// Ignores the current number, numbers below 1, and numbers above the count of layout
			/// sets. With three sets, 0 and 4 do nothing and 2 switches the preview.
			/// </summary>
			public void LayoutSetChanged(int currentWorkWithNo)
			{
				if (currentWorkWithNo == this.CurrentWorkWithNo)
					return;
				if (currentWorkWithNo < 1)
					return;
				if (currentWorkWithNo <= this.Page.Result.DscTheme.ActualWebLayoutSets.Count)
				{
					SetWebLayoutSet(currentWorkWithNo);
				}
			}
		}
	}
}
