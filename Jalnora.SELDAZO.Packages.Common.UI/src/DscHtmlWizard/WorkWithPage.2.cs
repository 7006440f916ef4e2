/*
 * Drives the "Work with" step of a design-system HTML wizard. The page serves fixed HTML and lists
 * the option strings its controls offer. The nested JavascriptMethods class handles calls from
 * page script: each handler writes one setting on the shared Result, but only when the value is
 * valid and differs from the current one, and then rebuilds the preview. Layout sets are numbered
 * from 1 on the script side and indexed from 0 in DscTheme. SetWebLayoutSet records the number in
 * CurrentWorkWithNo, and LayoutSetChanged compares against it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils.UI;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Objects.Properties;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.KBUtilities;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI.Controls;
using static LanviRa.Utils.UI.Controls.WebPage;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Resolvers;
using GarmeLin.GarroTix;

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

		/// <summary>
		/// Checks the master page before selecting a layout set. It then converts the 0-based index
		/// of Result.SelectedWebLayoutSet to a 1-based number: index 0 becomes 1, and
		/// GetWebLayoutSet(0) is read back. This calls SetWebLayoutSet directly, skipping the range
		/// and same-value checks in LayoutSetChanged, so the preview is rebuilt on every
		/// activation.
		/// </summary>
		public override void OnActivate()
		{
			DesignSystemConfiguration.Helpers.CheckMasterPage(Result);
			JavascriptMethodsClass.SetWebLayoutSet(Result.DscTheme.GetWebLayoutSetIndex(Result.SelectedWebLayoutSet) + 1);

			base.OnActivate();
		}

		#region Javascript methods

		private partial class JavascriptMethods : IJavascriptMethods
		{
			#region IJavascriptMethods implementation

			public string JsNamespace
			{
				get { return "ww"; }
			}

			/// <summary>
			/// The setter casts to WorkWithPage, so assigning any other WebPage throws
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
					Page = (Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard.WorkWithPage)value;
				}
			}

			#endregion IJavascriptMethods implementation

			/// <summary>
			/// The order of steps matters here. SelectedWebLayoutSet must be assigned before its
			/// GridSampleLayout is read into the preview placeholder. Sample components are
			/// cleared, and wait HTML is shown in the preview frame until UpdatePreview replaces
			/// it.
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
			/// First syncs the enabled state of three controls with the current settings. It then
			/// adds or removes each of the six standard actions by its default mode, and finally
			/// renders the preview HTML into the preview frame.
			/// </summary>
			private void UpdatePreview()
			{
				// The export/report position control is enabled by the export flag or by the
				// report action's default mode, not by reportEnabled.
				Page.SetEnable("ExportReportPositions", Page.Result.LayoutItems.exportEnabled.Value || GarroTixSettings.Instance.StandardActions.Report.DefaultMode);

				Page.SetEnable("ShowRecordCount", Page.Result.LayoutObject.HasRecordCountTextblock && GarroTixSettings.Instance.Grid.WorkWithGrid.DisplayPageCount);

				Page.SetEnable("ShowGenericFilter", Page.Result.LayoutObject.SupportsGenericFilters);

				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Insert.DefaultMode, "Insert");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Update.DefaultMode, "Update");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Delete.DefaultMode, "Delete");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Display.DefaultMode, "Display");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Report.DefaultMode, "Report");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Export.DefaultMode, "Export");

				Page.SetHtml(DesignSystemConfiguration.Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
			}

			/// <summary>
			/// A true test adds the named action to the layout preview, and a false test removes
			/// it.
			/// </summary>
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
			/// Maps a layout description to its 1-based number and lets the int overload validate
			/// it, so a result outside 1..Count is ignored.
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

			/// <summary>
			/// The position must exactly match an entry of InsertActionPositions. A null or unknown
			/// string makes FirstOrDefault return null, so nothing changes. The same pattern guards
			/// the other position handlers below.
			/// </summary>
			public void InsertPositionChanged(string position)
			{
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

			/// <summary>
			/// The string is parsed with Enum.TryParse, which is case-sensitive by default. A
			/// string that fails to parse leaves the setting and the preview untouched.
			/// </summary>
			public void ActionsInGridVisibilityChanged(string position)
			{
				if (Enum.TryParse(position, out GridActionsVisibility visibility))
				{
					if (Page.Result.LayoutItems.actionsInGridVisibility.Value != visibility)
					{
						Page.Result.LayoutItems.actionsInGridVisibility.Value = visibility;
						UpdatePreview();
					}
				}
			}

			public void OverflowMenuPositionChanged(string position)
			{
				if (Enum.TryParse(position, out OverflowMenuPositionEnum layoutValue))
				{
					if (Page.Result.LayoutItems.overflowPosition.Value != layoutValue)
					{
						Page.Result.LayoutItems.overflowPosition.Value = layoutValue;
						UpdatePreview();
					}
				}
			}

			public void FiltersLabelPositionChanged(string position)
			{
				if (Enum.TryParse(position, out DescriptionLayoutValue layoutValue))
				{
					if (Page.Result.LayoutItems.filterLabelPosition.Value != layoutValue)
					{
						Page.Result.LayoutItems.filterLabelPosition.Value = layoutValue;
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
			/// Unlike the other toggles, this one writes Result.ShowRowsPerPage instead of a
			/// LayoutItems entry.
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
			/// Accepts only numbers from 1 to ActualWebLayoutSets.Count that differ from
			/// CurrentWorkWithNo. For example, with three sets, 4 and the current number are both
			/// ignored, while 2 switches the set when the current number is 1 or 3.
			/// </summary>
			public void LayoutSetChanged(int currentWorkWithNo)
			{
				if (currentWorkWithNo >= 1 && currentWorkWithNo <= Page.Result.DscTheme.ActualWebLayoutSets.Count && currentWorkWithNo != CurrentWorkWithNo)
				{
					SetWebLayoutSet(currentWorkWithNo);
				}
			}
		}

		#endregion Javascript methods

		/// <summary>
		/// InsertActionPositions, UpdateDeletePositions and ExportReportPositions all come from
		/// SettingsActionElement.LayoutValue, so they offer the same strings.
		/// </summary>
		public IEnumerable<string> InsertActionPositions => EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue));

		public IEnumerable<string> UpdateDeletePositions => EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue));

		public IEnumerable<string> ActionsInGridPositions => EnumUtils.InStringClass(typeof(SettingsWWGridElement.ActionsLayoutValue));

		/// <summary>
		/// Enum.GetNames yields the same member names that ActionsInGridVisibilityChanged parses
		/// back.
		/// </summary>
		public IEnumerable<string> ActionsInGridVisibility => Enum.GetNames(typeof(GridActionsVisibility));

		public IEnumerable<string> ExportReportPositions => EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue));

		/// <summary>
		/// FilterLabelsPositions and OverflowMenuPositions list the choices shown in the page.
		/// Their handlers validate input with Enum.TryParse, not against these lists.
		/// </summary>
		public IEnumerable<string> FilterLabelsPositions => EnumUtils.InEnum(typeof(DescriptionLayoutValue));

		public IEnumerable<string> OverflowMenuPositions => EnumUtils.InEnum(typeof(OverflowMenuPositionEnum));
	}
}
