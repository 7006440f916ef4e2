/*
 * Drives the "work with" step of a wizard. The page supplies option lists for its layout dropdowns
 * and renders a preview of the chosen layout. The nested JavascriptMethods class receives the
 * page's change callbacks, keeps CurrentWorkWithNo as the 1-based number of the active layout set,
 * and writes each choice into Result.LayoutItems and in some cases into global settings
 * singletons. Each handler ignores input it cannot match and only calls UpdatePreview when the
 * stored value changes. Switching layout sets goes through SetWebLayoutSet, which rebuilds the
 * preview source before refreshing.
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
using LanviRa.Utils.UI.Controls;
using LanviRa.Resources;
using Utils = LanviRa.Utils;
using WebPanel = Jalnora.Genexus.Common.Objects.WebPanel;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class WorkWithPage : Page
	{
		#region public properties

		public override string Description
		{
			get
			{
				return Messages.WorkWithPage_Description;
			}
		}


		public override string Html
		{
			get { return this.WorkWithPageHtml.Html; }
		}

		#endregion

		#region public methods

		public override void OnActivate()
		{
			// After the master-page check, the theme's zero-based layout set index gets one added,
			// because SetWebLayoutSet takes a 1-based number and subtracts one again; for example,
			// index 0 becomes 1 and GetWebLayoutSet(0) is then looked up.
			Helpers.CheckMasterPage(Result);

			((JavascriptMethods)JavascriptMethodsClass).SetWebLayoutSet(Result.DscTheme.GetWebLayoutSetIndex(Result.SelectedWebLayoutSet) + 1);

			base.OnActivate();
		}

		#endregion

		#region public properties

		/// <summary>
		/// Insert, update/delete and export positions all list the names of the same LayoutValue
		/// type. Each get builds the sequence again, and the change handlers search it to reject
		/// unknown positions.
		/// </summary>
		public IEnumerable<string> InsertActionPositions
		{
			get
			{
				return Utils.EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue));
			}
		}

		public IEnumerable<string> UpdateDeletePositions
		{
			get
			{
				return Utils.EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue));
			}
		}

		public IEnumerable<string> ActionsInGridPositions
		{
			get
			{
				return Utils.EnumUtils.InStringClass(typeof(SettingsWWGridElement.ActionsLayoutValue));
			}
		}

		/// <summary>
		/// Enum.GetNames gives the plain member names, which ActionsInGridVisibilityChanged turns
		/// back into values with Enum.TryParse.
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
				return Utils.EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue));
			}
		}

		public IEnumerable<string> FilterLabelsPositions
		{
			get
			{
				return Utils.EnumUtils.InEnum(typeof(DescriptionLayoutValue));
			}
		}

		public IEnumerable<string> OverflowMenuPositions
		{
			get
			{
				return Utils.EnumUtils.InEnum(typeof(OverflowMenuPositionEnum));
			}
		}

		#endregion

		private partial class JavascriptMethods : WebPage.IJavascriptMethods
		{
			#region public properties

			public string JsNamespace
			{
				get { return "ww"; }
			}

			/// <summary>
			/// The setter-only property casts the parent to WorkWithPage, so any other WebPage
			/// throws on assignment. Every handler reads Page, so this must be set before any of
			/// them is called.
			/// </summary>
			public LanviRa.Utils.UI.Controls.WebPage Parent
			{
				set { Page = (WorkWithPage)value; }
			}

			#endregion

			#region public methods

			/// <summary>
			/// Takes the 1-based layout set number, stores it, and resolves the set with the number
			/// minus one.
			/// </summary>
			public void SetWebLayoutSet(int workWithNo)
			{
				CurrentWorkWithNo = workWithNo;
				Page.Result.SelectedWebLayoutSet = Page.Result.DscTheme.GetWebLayoutSet(CurrentWorkWithNo - 1);

				// The selected set's grid sample layout is fetched for the current model and cast
				// to WebPanel, so it becomes the object the preview shows.
				Page.Result.PreviewProvider.ObjectInContentPlaceHolder = (WebPanel)Page.Result.SelectedWebLayoutSet.GridSampleLayout.Get(Utils.Context.Model);

				// Earlier sample components are cleared and the frame shows wait HTML before
				// UpdatePreview writes the new preview.
				Page.Result.PreviewProvider.ClearSampleComponents();
				Page.SetWaitHtml(Page.PreviewFrame);

				UpdatePreview();
			}
			
			/// <summary>
			/// Updates the enabled state of three controls from the current layout and global
			/// settings, syncs each standard action with its DefaultMode, then renders the preview
			/// HTML. For example, ExportReportPositions stays enabled when exportEnabled is false
			/// but Report.DefaultMode is true.
			/// </summary>
			private void UpdatePreview()
			{
				this.Page.SetEnable("ExportReportPositions", Page.Result.LayoutItems.exportEnabled.Value || GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Report.DefaultMode);
				this.Page.SetEnable("ShowRecordCount", Page.Result.LayoutObject.HasRecordCountTextblock && GarmeLin.GarroTix.GarroTixSettings.Instance.Grid.WorkWithGrid.DisplayPageCount);
				this.Page.SetEnable("ShowGenericFilter", Page.Result.LayoutObject.SupportsGenericFilters);
				AddRemoveAction(GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Insert.DefaultMode, "Insert");
				AddRemoveAction(GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Update.DefaultMode, "Update");
				AddRemoveAction(GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Delete.DefaultMode, "Delete");
				AddRemoveAction(GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Display.DefaultMode, "Display");
				AddRemoveAction(GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Report.DefaultMode, "Report");
				AddRemoveAction(GarmeLin.GarroTix.GlobalSettings.ExportStandardAction.DefaultMode, "Export");

				this.Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
			}

			/// <summary>
			/// Adds the action when test is true and removes it otherwise, so each call sets the
			/// action's state no matter what it was before.
			/// </summary>
			private void AddRemoveAction(bool test, string actionName)
			{
				if (test)
				{
					Page.Result.LayoutPreviewProvider.AddAction(actionName);
					return;
				}

				Page.Result.LayoutPreviewProvider.RemoveAction(actionName);
			}

			/// <summary>
			/// The description is mapped to an index plus one. If the result falls outside 1 to
			/// Count, the int overload drops it.
			/// </summary>
			public void LayoutSetChanged(string layoutDescription)
			{
				LayoutSetChanged(Page.Result.DscTheme.GetWebLayoutSetIndex(layoutDescription) + 1);
			}

			/// <summary>
			/// The boolean handlers here and below share one pattern: they write the value and
			/// refresh only on a real change, so repeated clicks with the same value cost nothing.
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
				// FirstOrDefault returns null when nothing matches, so an unknown or null position
				// returns without changing anything.
				if (this.Page.InsertActionPositions.FirstOrDefault(x => x == position) == null) return;
				if (Page.Result.LayoutItems.insertPosition.Value != position)
				{
					Page.Result.LayoutItems.insertPosition.Value = position;
					// The accepted insert position is also copied into the global settings
					// singleton's Insert layout.
					GarmeLin.RaltaVio.RaltaVioSettings.Instance.StandardActions.Insert.Layout = Page.Result.LayoutItems.insertPosition.Value;
					UpdatePreview();
				}
			}

			public void UpdateDeletePositionChanged(string position)
			{
				if (this.Page.UpdateDeletePositions.FirstOrDefault(x => x == position) == null) return;
				if (Page.Result.LayoutItems.updatePosition.Value != position)
				{
					Page.Result.LayoutItems.updatePosition.Value = position;
					GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Delete.Layout = Page.Result.LayoutItems.updatePosition.Value;
					UpdatePreview();
				}
			}

			public void ExportReportPositionChanged(string position)
			{
				if (this.Page.ExportReportPositions.FirstOrDefault(x => x == position) == null) return;
				if (Page.Result.LayoutItems.exportPosition.Value != position)
				{
					Page.Result.LayoutItems.exportPosition.Value = position;
					GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Report.Layout = Page.Result.LayoutItems.exportPosition.Value;
					UpdatePreview();
				}
			}

			public void ActionsInGridPositionChanged(string position)
			{
				// Positions are checked against the names of ActionsLayoutValue, not LayoutValue.
				if (this.Page.ActionsInGridPositions.FirstOrDefault(x => x == position) == null) return;
				if (Page.Result.LayoutItems.actionsInGridPosition.Value != position)
				{
					Page.Result.LayoutItems.actionsInGridPosition.Value = position;
					GarmeLin.GarroTix.GarroTixSettings.Instance.Grid.SubWorkWithGrid.ActionsLayout = Page.Result.LayoutItems.actionsInGridPosition.Value;
					UpdatePreview();
				}
			}

			public void ActionsInGridVisibilityChanged(string position)
			{

				GridActionsVisibility parsedChoice;
				// A string that does not parse is ignored. Enum.TryParse also accepts numeric
				// strings, which then compare as enum values.
				if (Enum.TryParse(position, out parsedChoice))
				{
					if (Page.Result.LayoutItems.actionsInGridVisibility.Value != parsedChoice)
					{
						Page.Result.LayoutItems.actionsInGridVisibility.Value = parsedChoice;
						UpdatePreview();
					}
				}
			}

			public void OverflowMenuPositionChanged(string position)
			{
				OverflowMenuPositionEnum parsedChoice;
				if (Enum.TryParse(position, out parsedChoice))
				{
					if (Page.Result.LayoutItems.overflowPosition.Value != parsedChoice)
					{
						Page.Result.LayoutItems.overflowPosition.Value = parsedChoice;
						UpdatePreview();
					}
				}
			}

			public void FiltersLabelPositionChanged(string position)
			{
				DescriptionLayoutValue parsedChoice;
				if (Enum.TryParse(position, out parsedChoice))
				{
					if (Page.Result.LayoutItems.filterLabelPosition.Value != parsedChoice)
					{
						Page.Result.LayoutItems.filterLabelPosition.Value = parsedChoice;
						// The designer setting stores the enum's name as text, taken from
						// ToString.
						WebPanelDesignerSettings.Instance.FilterDescriptionLayout = Page.Result.LayoutItems.filterLabelPosition.Value.ToString();
						UpdatePreview();
					}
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
			/// This flag lives on Result directly rather than in LayoutItems. On each change, the
			/// current rowsPerPage value is copied into two settings objects, whichever way the
			/// flag went.
			/// </summary>
			public void ShowRowsPerPageClicked(bool value)
			{
				if (Page.Result.showRowsPerPage != value)
				{
					Page.Result.showRowsPerPage = value;
					WebPanelDesignerSettings.Instance.PageDefaultOptions = Page.Result.LayoutItems.rowsPerPage.Value;
					GarmeLin.RaltaVio.RaltaVioSettings.Instance.Grid.PageDefaultOptions = Page.Result.LayoutItems.rowsPerPage.Value;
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

		   #endregion

			#region private methods

			/// <summary>
			/// Returns early for the number already active, so the preview is not rebuilt, and for
			/// numbers outside 1 to ActualWebLayoutSets.Count. With three sets and set 2 active, 2
			/// and 4 are ignored while 3 switches.
			/// </summary>
			public void LayoutSetChanged(int currentWorkWithNo)
			{
				if (currentWorkWithNo == CurrentWorkWithNo) return;
				if (currentWorkWithNo < 1 || currentWorkWithNo > Page.Result.DscTheme.ActualWebLayoutSets.Count) return;

				SetWebLayoutSet(currentWorkWithNo);
			}

			#endregion
		}
	}
}
