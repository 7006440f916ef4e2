/*
 * Runs the "Work with" wizard step, which lets the user choose a web layout set and the options
 * for a work-with page while a preview is kept up to date. The page's list properties turn enum
 * types into the option strings offered for each position or visibility setting. OnActivate checks
 * the master page, turns the selected layout set into a 1-based number and loads it through the
 * JavaScript methods. Each change handler in JavascriptMethods checks the incoming value, returns
 * early if it equals the stored one, writes it into Result.LayoutItems or Result, and then calls
 * UpdatePreview. The shared state is Result and the 1-based CurrentWorkWithNo.
 */
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.Utils;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common;
using static LanviRa.Utils.UI.Controls.WebPage;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Resolvers;
using GarmeLin.GarroTix;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class WorkWithPage : Page
	{
		#region Properties

		public override string Description
		{
			get { return "Work with"; }
		}

		public override string Html
		{
			get { return WorkWithPageHtml.Html; }
		}

		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);

			// The zero-based index from GetWebLayoutSetIndex is shifted to a 1-based number;
			// SetWebLayoutSet subtracts 1 again, so index 0 becomes 1 and then reads
			// GetWebLayoutSet(0).
			int workWithNo = (Result.DscTheme.GetWebLayoutSetIndex(Result.SelectedWebLayoutSet) + 1);
			JavascriptMethodsClass.SetWebLayoutSet(workWithNo);

			base.OnActivate();
		}

		/// <summary>
		/// The insert, update/delete and export/report lists come from the same LayoutValue type.
		/// The change handlers also use these lists to reject positions that are not in them.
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

		/// <summary>
		/// The names come from Enum.GetNames here, and ActionsInGridVisibilityChanged reads them
		/// back with Enum.TryParse.
		/// </summary>
		public IEnumerable<string> ActionsInGridVisibility
		{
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


		#endregion

		#region Javascript methods

		private partial class JavascriptMethods : IJavascriptMethods
		{
			#region Properties

			public string JsNamespace
			{
				get { return "ww"; }
			}

			/// <summary>
			/// The setter casts to WorkWithPage, so assigning any other WebPage throws an
			/// InvalidCastException.
			/// </summary>
			public WebPage Parent
			{
				get { return (WebPage)Page; }
				set { Page = (WorkWithPage)value; }
			}

			private Page WizardPage
			{
				get { return (Page)Page; }
			}

			private State Result
			{
				get { return WizardPage.Result; }
			}

			#endregion 

			#region Methods

			/// <summary>
			/// Stores the 1-based number first and then resolves layout set number-1. It loads that
			/// set's grid sample layout as the content placeholder object, clears the old sample
			/// components, shows the wait HTML in the preview frame and rebuilds the preview.
			/// </summary>
			public void SetWebLayoutSet(int workWithNo)
			{
				CurrentWorkWithNo = workWithNo;
				Result.SelectedWebLayoutSet = Result.DscTheme.GetWebLayoutSet(CurrentWorkWithNo - 1);
				// The cast throws if the sample layout object is not a WebPanel.
				Result.PreviewProvider.ObjectInContentPlaceHolder = (WebPanel)Result.SelectedWebLayoutSet.GridSampleLayout.Get(Context.Model);
				Result.PreviewProvider.ClearSampleComponents();
				WizardPage.SetWaitHtml(WizardPage.PreviewFrame);
				UpdatePreview();
			}

			/// <summary>
			/// Rebuilds the preview from the current state. It sets control enable states, adds or
			/// removes each standard action according to its settings DefaultMode, and then renders
			/// the preview HTML into the preview frame.
			/// </summary>
			private void UpdatePreview()
			{
				// The export/report position stays enabled while export is on, or while the report
				// action is on by default in the settings, even if export is off.
				Parent.SetEnable("ExportReportPositions", Result.LayoutItems.exportEnabled.Value || GarroTixSettings.Instance.StandardActions.Report.DefaultMode);
				Parent.SetEnable("ShowRecordCount", Result.LayoutObject.HasRecordCountTextblock && GarroTixSettings.Instance.Grid.WorkWithGrid.DisplayPageCount);
				Parent.SetEnable("ShowGenericFilter", Result.LayoutObject.SupportsGenericFilters);

				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Insert.DefaultMode, "Insert");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Update.DefaultMode, "Update");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Delete.DefaultMode, "Delete");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Display.DefaultMode, "Display");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Report.DefaultMode, "Report");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Export.DefaultMode, "Export");

				WizardPage.SetHtml(Helpers.GetPreviewHtml(Result), WizardPage.PreviewFrame);
			}

			/// <summary>
			/// Adds the named action to the layout preview when test is true and removes it when
			/// test is false.
			/// </summary>
			private void AddRemoveAction(bool test, string actionName)
			{
				if (!test)
				{
					Result.LayoutPreviewProvider.RemoveAction(actionName);
				}
				else
				{
					Result.LayoutPreviewProvider.AddAction(actionName);
				}
			}

			/// <summary>
			/// The description is mapped to a 1-based number. An index below zero gives a number
			/// under 1, which the int overload ignores.
			/// </summary>
			public void LayoutSetChanged(string layoutDescription)
			{
				LayoutSetChanged(Result.DscTheme.GetWebLayoutSetIndex(layoutDescription) + 1);
			}

			public void ShowPanelTitleChanged(bool value)
			{
				if (Result.LayoutItems.showPanelTitle.Value == value)
					return;
				Result.LayoutItems.showPanelTitle.Value = value;
				UpdatePreview();
			}

			public void InsertPositionChanged(string position)
			{
				// FirstOrDefault on strings returns null when nothing matches, so a position
				// outside the offered list is dropped without any change.
				if (((WorkWithPage)Page).InsertActionPositions.FirstOrDefault(x => x == position) == null)
					return;
				// An unchanged value returns here so the preview is not rendered again for
				// nothing.
				if (Result.LayoutItems.insertPosition.Value == position)
					return;
				Result.LayoutItems.insertPosition.Value = position;
				UpdatePreview();
			}

			public void UpdateDeletePositionChanged(string position)
			{
				if (((WorkWithPage)Page).UpdateDeletePositions.FirstOrDefault(x => x == position) == null)
					return;
				if (Result.LayoutItems.updatePosition.Value == position)
					return;
				Result.LayoutItems.updatePosition.Value = position;
				UpdatePreview();
			}

			public void ExportReportPositionChanged(string position)
			{
				if (((WorkWithPage)Page).ExportReportPositions.FirstOrDefault(x => x == position) == null)
					return;
				if (Result.LayoutItems.exportPosition.Value == position)
					return;
				Result.LayoutItems.exportPosition.Value = position;
				UpdatePreview();
			}

			public void ActionsInGridPositionChanged(string position)
			{
				if (((WorkWithPage)Page).ActionsInGridPositions.FirstOrDefault(x => x == position) == null)
					return;
				if (Result.LayoutItems.actionsInGridPosition.Value == position)
					return;
				Result.LayoutItems.actionsInGridPosition.Value = position;
				UpdatePreview();
			}

			public void ActionsInGridVisibilityChanged(string position)
			{
				GridActionsVisibility value;
				// Enum.TryParse is case-sensitive here and also accepts numeric strings, so a
				// number that matches no named member can still get through.
				if (!Enum.TryParse(position, out value))
					return;
				if (Result.LayoutItems.actionsInGridVisibility.Value == value)
					return;
				Result.LayoutItems.actionsInGridVisibility.Value = value;
				UpdatePreview();
			}

			public void OverflowMenuPositionChanged(string position)
			{
				OverflowMenuPositionEnum value;
				// Invalid text is ignored, and the stored overflow position and the preview stay
				// as they are.
				if (!Enum.TryParse(position, out value))
					return;
				if (Result.LayoutItems.overflowPosition.Value == value)
					return;
				Result.LayoutItems.overflowPosition.Value = value;
				UpdatePreview();
			}

			public void FiltersLabelPositionChanged(string position)
			{
				DescriptionLayoutValue value;
				if (!Enum.TryParse(position, out value))
					return;
				if (Result.LayoutItems.filterLabelPosition.Value == value)
					return;
				Result.LayoutItems.filterLabelPosition.Value = value;
				UpdatePreview();
			}

			public void DisplayEnabledClicked(bool value)
			{
				if (Result.LayoutItems.displayActionEnabled.Value == value)
					return;
				Result.LayoutItems.displayActionEnabled.Value = value;
				UpdatePreview();
			}

			public void ExportEnabledClicked(bool value)
			{
				if (Result.LayoutItems.exportEnabled.Value == value)
					return;
				Result.LayoutItems.exportEnabled.Value = value;
				UpdatePreview();
			}

			public void ReportEnabledClicked(bool value)
			{
				if (Result.LayoutItems.reportEnabled.Value == value)
					return;
				Result.LayoutItems.reportEnabled.Value = value;
				UpdatePreview();
			}

			public void ColumnSelectionEnabledClicked(bool value)
			{
				if (Result.LayoutItems.columnSelectionEnabled.Value == value)
					return;
				Result.LayoutItems.columnSelectionEnabled.Value = value;
				UpdatePreview();
			}

			/// <summary>
			/// This setting is stored directly on Result, not in LayoutItems like the other
			/// options.
			/// </summary>
			public void ShowRowsPerPageClicked(bool value)
			{
				if (Result.ShowRowsPerPage == value)
					return;
				Result.ShowRowsPerPage = value;
				UpdatePreview();
			}

			public void ShowPageCountClicked(bool value)
			{
				if (Result.LayoutItems.showPageCount.Value == value)
					return;
				Result.LayoutItems.showPageCount.Value = value;
				UpdatePreview();
			}

			public void ShowRecordCountClicked(bool value)
			{
				if (Result.LayoutItems.showRecordCount.Value == value)
					return;
				Result.LayoutItems.showRecordCount.Value = value;
				UpdatePreview();
			}

			public void ShowGenericFilterClicked(bool value)
			{
				if (Result.LayoutItems.showGenericFilter.Value == value)
					return;
				Result.LayoutItems.showGenericFilter.Value = value;
				UpdatePreview();
			}

			/// <summary>
			/// Accepts only numbers from 1 to ActualWebLayoutSets.Count that differ from the
			/// current one; with 3 sets, 0 and 4 are ignored and 2 reloads set index 1.
			/// </summary>
			public void LayoutSetChanged(int currentWorkWithNo)
			{
				if (currentWorkWithNo == CurrentWorkWithNo)
					return;
				if (currentWorkWithNo >= 1)
				{
					if (currentWorkWithNo <= Result.DscTheme.ActualWebLayoutSets.Count)
					{
						SetWebLayoutSet(currentWorkWithNo);
					}
				}
			}

			#endregion
		}

		#endregion
	}
}
