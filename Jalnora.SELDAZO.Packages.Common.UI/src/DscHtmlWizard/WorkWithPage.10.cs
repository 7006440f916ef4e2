/*
 * Drives the "Work with" step of an HTML wizard: the page serves its HTML, offers the choices for
 * its position lists, and picks a layout set when it opens. Layout sets are handled with 1-based
 * numbers that map to the theme's 0-based indexes. The nested JavascriptMethods class handles each
 * user change. It checks the new value, writes it into Result.LayoutItems and sometimes into a
 * global settings singleton, and then calls UpdatePreview. UpdatePreview refreshes which controls
 * are enabled, updates the sample actions and renders the preview frame again.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using GarmeLin.GarroTix;
using GarmeLin.RaltaVio;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class WorkWithPage : Page
	{
		public override string Description { get { return "Work with"; } }

		public override string Html { get { return WorkWithPageHtml.Html; } }

		/// <summary>
		/// Checks the master page before the layout set is chosen. The selection is applied before
		/// base.OnActivate runs.
		/// </summary>
		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);

			((JavascriptMethods)JavascriptMethodsClass).SetWebLayoutSet(Result.DscTheme.GetWebLayoutSetIndex(Result.SelectedWebLayoutSet) + 1);

			base.OnActivate();
		}

		#region IJsPositionItem
		/// <summary>
		/// Insert, update/delete and export/report positions all list the same layout values. They
		/// are rebuilt from the enum on every read.
		/// </summary>
		public System.Collections.Generic.IEnumerable<string> InsertActionPositions { get { return EnumUtils.InStringClass(typeof(GarmeLin.GarroTix.SettingsActionElement.LayoutValue)); } }
		public System.Collections.Generic.IEnumerable<string> UpdateDeletePositions { get { return EnumUtils.InStringClass(typeof(GarmeLin.GarroTix.SettingsActionElement.LayoutValue)); } }
		public System.Collections.Generic.IEnumerable<string> ActionsInGridPositions { get { return EnumUtils.InStringClass(typeof(GarmeLin.GarroTix.SettingsWWGridElement.ActionsLayoutValue)); } }
		/// <summary>
		/// Lists plain enum names, so each entry can be parsed back with Enum.TryParse in
		/// ActionsInGridVisibilityChanged.
		/// </summary>
		public System.Collections.Generic.IEnumerable<string> ActionsInGridVisibility { get { return Enum.GetNames(typeof(Jalnora.SELDAZO.Common.GridActionsVisibility)); } }
		public System.Collections.Generic.IEnumerable<string> ExportReportPositions { get { return EnumUtils.InStringClass(typeof(GarmeLin.GarroTix.SettingsActionElement.LayoutValue)); } }
		public System.Collections.Generic.IEnumerable<string> FilterLabelsPositions { get { return EnumUtils.InEnum(typeof(DescriptionLayoutValue)); } }
		public System.Collections.Generic.IEnumerable<string> OverflowMenuPositions { get { return EnumUtils.InEnum(typeof(OverflowMenuPositionEnum)); } }

		#endregion IJsPositionItem

		private partial class JavascriptMethods : WebPage.IJavascriptMethods
		{
			public string JsNamespace { get { return "ww"; } }
			/// <summary>
			/// The setter casts to WorkWithPage, so assigning any other WebPage throws
			/// InvalidCastException.
			/// </summary>
			public WebPage Parent { get { return (WebPage)this.Page; } set { this.Page = (WorkWithPage)value; } }

			#region Methods invokable from javascript

			/// <summary>
			/// Takes a 1-based number and reads the set at number minus one. For example,
			/// OnActivate turns index 0 into 1, and this method turns it back into 0. The steps run
			/// in order: store the number, select the set, load its grid sample WebPanel into the
			/// preview content placeholder, and clear the old sample components. The wait HTML is
			/// then shown until UpdatePreview replaces it.
			/// </summary>
			public void SetWebLayoutSet(int workWithNo)
			{
				CurrentWorkWithNo = workWithNo;
				Page.Result.SelectedWebLayoutSet = Page.Result.DscTheme.GetWebLayoutSet(CurrentWorkWithNo - 1);
				Page.Result.PreviewProvider.ObjectInContentPlaceHolder = (WebPanel)Page.Result.SelectedWebLayoutSet.GridSampleLayout.Get(Context.Model);
				Page.Result.PreviewProvider.ClearSampleComponents();

				Page.SetWaitHtml(Page.PreviewFrame);
				UpdatePreview();
			}

			/// <summary>
			/// First sets which controls are enabled from the layout items and the global settings.
			/// Next, each standard action is added to or removed from the layout preview by its
			/// DefaultMode. Last, the preview HTML is built from the updated Result and written
			/// into the preview frame.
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
				AddRemoveAction(GarmeLin.GarroTix.GlobalSettings.ExportStandardAction.DefaultMode, "Export");
				Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
			}

			/// <summary>
			/// Only one of AddAction or RemoveAction runs, so each refresh brings the action's
			/// presence in line with the flag.
			/// </summary>
			void AddRemoveAction(bool test, string actionName)
			{
				if (test)
					Page.Result.LayoutPreviewProvider.AddAction(actionName);
				else
					Page.Result.LayoutPreviewProvider.RemoveAction(actionName);
			}

			#endregion Methods invokable from javascript

			#region Methods invokable from c#

			/// <summary>
			/// Maps a description to a 1-based number by adding one to its index. If the lookup
			/// returns -1, the number becomes 0 and the range check in LayoutSetChanged(int)
			/// ignores it.
			/// </summary>
			public void LayoutSetChanged(string layoutDescription)
			{
				LayoutSetChanged(Page.Result.DscTheme.GetWebLayoutSetIndex(layoutDescription) + 1);
			}

			#region Position Methods

			/// <summary>
			/// Every handler in this class compares before writing, so an unchanged value causes no
			/// preview rebuild.
			/// </summary>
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
				// FirstOrDefault returns null when nothing matches, so only positions in the
				// offered list pass. A null position is rejected as well, because a match on null
				// would also return null.
				if (((WorkWithPage)Page).InsertActionPositions.FirstOrDefault(x => x == position) != null)
				{
					if (Page.Result.LayoutItems.insertPosition.Value != position)
					{
						Page.Result.LayoutItems.insertPosition.Value = position;
						// Copies the accepted position into the insert layout of RaltaVioSettings.
						RaltaVioSettings.Instance.StandardActions.Insert.Layout = Page.Result.LayoutItems.insertPosition.Value;
						UpdatePreview();
					}
				}
			}

			public void UpdateDeletePositionChanged(string position)
			{
				if (((WorkWithPage)Page).UpdateDeletePositions.FirstOrDefault(x => x == position) != null)
				{
					if (Page.Result.LayoutItems.updatePosition.Value != position)
					{
						Page.Result.LayoutItems.updatePosition.Value = position;
						// The update position is written into the Delete action's Layout setting.
						GarroTixSettings.Instance.StandardActions.Delete.Layout = Page.Result.LayoutItems.updatePosition.Value;
						UpdatePreview();
					}
				}
			}

			public void ExportReportPositionChanged(string position)
			{
				if (((WorkWithPage)Page).ExportReportPositions.FirstOrDefault(x => x == position) != null)
				{
					if (Page.Result.LayoutItems.exportPosition.Value != position)
					{
						Page.Result.LayoutItems.exportPosition.Value = position;
						GarroTixSettings.Instance.StandardActions.Report.Layout = Page.Result.LayoutItems.exportPosition.Value;
						UpdatePreview();
					}
				}
			}

			public void ActionsInGridPositionChanged(string position)
			{
				if (((WorkWithPage)Page).ActionsInGridPositions.FirstOrDefault(x => x == position) != null)
				{
					if (Page.Result.LayoutItems.actionsInGridPosition.Value != position)
					{
						Page.Result.LayoutItems.actionsInGridPosition.Value = position;
						// The actions-in-grid position goes to the SubWorkWithGrid settings.
						GarroTixSettings.Instance.Grid.SubWorkWithGrid.ActionsLayout = Page.Result.LayoutItems.actionsInGridPosition.Value;
						UpdatePreview();
					}
				}
			}

			public void ActionsInGridVisibilityChanged(string position)
			{
				GridActionsVisibility actionsInGridVisibility;
				// Names that do not parse are ignored, with no write and no refresh. Enum.TryParse
				// is case-sensitive here and also accepts numeric strings.
				if (Enum.TryParse(position, out actionsInGridVisibility))
				{
					if (Page.Result.LayoutItems.actionsInGridVisibility.Value != actionsInGridVisibility)
					{
						Page.Result.LayoutItems.actionsInGridVisibility.Value = actionsInGridVisibility;
						UpdatePreview();
					}
				}
			}

			public void OverflowMenuPositionChanged(string position)
			{
				OverflowMenuPositionEnum overflowMenuPosition;
				if (Enum.TryParse(position, out overflowMenuPosition))
				{
					if (Page.Result.LayoutItems.overflowPosition.Value != overflowMenuPosition)
					{
						Page.Result.LayoutItems.overflowPosition.Value = overflowMenuPosition;
						UpdatePreview();
					}
				}
			}

			public void FiltersLabelPositionChanged(string position)
			{
				DescriptionLayoutValue filterLabelsPosition;
				if (Enum.TryParse(position, out filterLabelsPosition))
				{
					if (Page.Result.LayoutItems.filterLabelPosition.Value != filterLabelsPosition)
					{
						Page.Result.LayoutItems.filterLabelPosition.Value = filterLabelsPosition;
						// Stores the enum name as a string in the designer settings.
						WebPanelDesignerSettings.Instance.FilterDescriptionLayout = Page.Result.LayoutItems.filterLabelPosition.Value.ToString(); ;
						UpdatePreview();
					}
				}
			}

			#endregion Position Methods

			#region CheckBox clicked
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
				// The flag lives on Result itself. The rows-per-page value in LayoutItems is
				// copied into two settings singletons only when the flag changes.
				if (Page.Result.showRowsPerPage != value)
				{
					Page.Result.showRowsPerPage = value;
					WebPanelDesignerSettings.Instance.PageDefaultOptions = Page.Result.LayoutItems.rowsPerPage.Value;
					RaltaVioSettings.Instance.Grid.PageDefaultOptions = Page.Result.LayoutItems.rowsPerPage.Value;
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
			#endregion CheckBox clicked

			#region WorkWith No clicked
			public void LayoutSetChanged(int currentWorkWithNo)
			{
				// Ignores a repeat of the current number and anything outside 1 to
				// ActualWebLayoutSets.Count. For example, with three sets, 0 and 4 are dropped and
				// 2 switches the preview.
				if (currentWorkWithNo != CurrentWorkWithNo && currentWorkWithNo > 0 && currentWorkWithNo <= Page.Result.DscTheme.ActualWebLayoutSets.Count)
					SetWebLayoutSet(currentWorkWithNo);
			}
			public JavascriptMethods()
			{
				// Binds to the page held in Helpers.Page, so that page must be set before an
				// instance is built.
				this.Page = Helpers.Page;
			}

			#endregion WorkWith No clicked

			#endregion Methods invokable from c#
		}
	}
}
