/*
 * Runs a wizard page where the user picks a web layout set and work-with options, and keeps an
 * HTML preview in step with each choice. The page lists allowed values for each option, built from
 * enum types. The nested JavascriptMethods class handles script callbacks under the "ww"
 * namespace. Each callback checks the incoming value against those lists, or parses it as an enum,
 * and ignores values that fail. It stores accepted values in the shared State result, and for some
 * options also in global settings singletons, then rebuilds the preview. Layout sets are numbered
 * from 1 in the callbacks but indexed from 0 in the theme.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public partial class WorkWithPage : Page
    {
		public override string Description
		{
			get
			{
				return "Work with";
			}
		}

		/// <summary>
		/// The HTML comes from the page's companion WorkWithPageHtml object, which must already be
		/// assigned when this is read.
		/// </summary>
		public override string Html { get => (((WorkWithPageHtml)WorkWithPageHtml).Html); }

        public override void OnActivate()
        {
			// The master page is checked first, so it is settled before the layout set and preview
			// are built from the result.
			Helpers.CheckMasterPage(((State)Result));
			// Turns the selected set's zero-based theme index into the one-based number the script
			// methods use. For example, index 0 becomes 1, and SetWebLayoutSet subtracts 1 again
			// to look the set back up.
			int workWithNo = (((State)Result).DscTheme.GetWebLayoutSetIndex(((State)Result).SelectedWebLayoutSet)) + 1;
			JavascriptMethodsClass.SetWebLayoutSet(workWithNo);
			base.OnActivate();
		}

		/// <summary>
		/// The insert list and the update/delete list below are built from the same enum, so both
		/// offer the same choices.
		/// </summary>
		public IEnumerable<string> InsertActionPositions
		{
			get
			{
				return LanviRa.Utils.EnumUtils.InStringClass(typeof(Patterns.GarroTix.SettingsActionElement.LayoutValue));
			}
		}

		public IEnumerable<string> UpdateDeletePositions
		{
			get
			{
				return LanviRa.Utils.EnumUtils.InStringClass(typeof(Patterns.GarroTix.SettingsActionElement.LayoutValue));
			}
		}
		public IEnumerable<string> ActionsInGridPositions
		{
			get
			{
				return LanviRa.Utils.EnumUtils.InStringClass(typeof(Patterns.GarroTix.SettingsWWGridElement.ActionsLayoutValue));
			}
		}

		public IEnumerable<string> ActionsInGridVisibility
		{
			get
			{
				// Gives the raw enum names, which ActionsInGridVisibilityChanged parses back with
				// Enum.TryParse.
				return Enum.GetNames(typeof(Jalnora.SELDAZO.Common.GridActionsVisibility));
			}
		}

		public IEnumerable<string> ExportReportPositions
		{
			get
			{
				return LanviRa.Utils.EnumUtils.InStringClass(typeof(GarmeLin.GarroTix.SettingsActionElement.LayoutValue));
			}
		}

		public IEnumerable<string> FilterLabelsPositions
		{
			get
			{
				// These names are parsed back by FiltersLabelPositionChanged, so they must stay
				// parseable as DescriptionLayoutValue.
				return LanviRa.Utils.EnumUtils.InEnum(typeof(Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue));
			}
		}

		public IEnumerable<string> OverflowMenuPositions
		{
			get
			{
				return LanviRa.Utils.EnumUtils.InEnum(typeof(Jalnora.SELDAZO.Common.Entities.OverflowMenuPositionEnum));
			}
		}

		private partial class JavascriptMethods : LanviRa.Utils.UI.Controls.WebPage.IJavascriptMethods
		{
			public string JsNamespace => "ww";

			/// <summary>
			/// The script host sets the page through this property. Every handler below reads Page,
			/// so it must be set before any callback runs.
			/// </summary>
			public LanviRa.Utils.UI.Controls.WebPage Parent { set { Page = (WorkWithPage)value; } }

			/// <summary>
			/// Takes a one-based number and does no range check of its own. Callers check the range
			/// first, as LayoutSetChanged(int) does.
			/// </summary>
			public void SetWebLayoutSet(int workWithNo)
			{
				// This number is stored first, so later LayoutSetChanged calls can tell when the
				// set they get is already selected.
				CurrentWorkWithNo = workWithNo;

				Page.Result.SelectedWebLayoutSet = Page.Result.DscTheme.GetWebLayoutSet(CurrentWorkWithNo - 1);

				// The sample grid layout for the current model goes into the content placeholder.
				// Old sample components are cleared next, so none from the last set stay in the
				// preview.
				Page.Result.PreviewProvider.ObjectInContentPlaceHolder = Page.Result.SelectedWebLayoutSet.GridSampleLayout.Get(LanviRa.Utils.Context.Model);

				Page.Result.PreviewProvider.ClearSampleComponents();

				((Page)Page).SetWaitHtml(Page.PreviewFrame);

				UpdatePreview();
			}

			/// <summary>
			/// Rebuilds the whole preview from the current result and global settings. First it
			/// sets which controls are enabled, then it syncs the standard actions, and last it
			/// renders the HTML, so the rendered preview shows the actions just added or removed.
			/// </summary>
			private void UpdatePreview()
			{
				// Export/report positions can be edited when export is on in the result or when
				// the report action's default mode is set.
				Page.SetEnable("ExportReportPositions", Page.Result.LayoutItems.exportEnabled.Value
										|| Patterns.GarroTix.GarroTixSettings.Instance
										.StandardActions.Report.DefaultMode);

				// Record count can only be chosen when the layout has a record count textblock and
				// the grid settings show the page count.
				Page.SetEnable("ShowRecordCount", Page.Result.LayoutObject.HasRecordCountTextblock
															&& Patterns.GarroTix.GarroTixSettings.Instance
															.Grid.WorkWithGrid.DisplayPageCount);

				Page.SetEnable("ShowGenericFilter", Page.Result.LayoutObject.SupportsGenericFilters);

				AddRemoveAction(Patterns.GarroTix.GarroTixSettings.Instance
					.StandardActions.Insert.DefaultMode, "Insert");

				AddRemoveAction(Patterns.GarroTix.GarroTixSettings.Instance
					.StandardActions.Update.DefaultMode, "Update");

				AddRemoveAction(Patterns.GarroTix.GarroTixSettings.Instance
					.StandardActions.Delete.DefaultMode, "Delete");

				AddRemoveAction(Patterns.GarroTix.GarroTixSettings.Instance
					.StandardActions.Display.DefaultMode, "Display");

				AddRemoveAction(Patterns.GarroTix.GarroTixSettings.Instance
					.StandardActions.Report.DefaultMode, "Report");

				// Unlike the five actions above, Export is read from GlobalSettings and not from
				// the settings instance.
				AddRemoveAction(Patterns.GarroTix.GlobalSettings.ExportStandardAction.DefaultMode, "Export");

				Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
			}

			/// <summary>
			/// Adds the named action to the layout preview when test is true, and removes it
			/// otherwise.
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

			public void LayoutSetChanged(string layoutDescription)
			{
				// Adds 1 to turn the zero-based index into a set number. An index below zero gives
				// a number below 1, which the int overload then ignores.
				LayoutSetChanged(Page.Result.DscTheme.GetWebLayoutSetIndex(layoutDescription) + 1); // WorkWith's start with 1.
			}

			/// <summary>
			/// This and the other boolean handlers rebuild the preview only when the value really
			/// changes. A repeated click does not trigger another rebuild.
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
				// FirstOrDefault returns null when the text is not in the list, so an unknown
				// position is ignored.
				if (((WorkWithPage)Page).InsertActionPositions.FirstOrDefault(x => x == position) != null)
				{
					if (Page.Result.LayoutItems.insertPosition.Value != position)
					{
						Page.Result.LayoutItems.insertPosition.Value = position;
						Patterns.RaltaVio.RaltaVioSettings.Instance.StandardActions.Insert.Layout = Page.Result.LayoutItems.insertPosition.Value;
						UpdatePreview();
					}
				}
			}

			public void UpdateDeletePositionChanged(string position)
			{
				// The same pattern as insert: the value must be in the list and must differ from
				// the stored one, or nothing happens.
				if (((WorkWithPage)Page).UpdateDeletePositions.FirstOrDefault(x => x == position) == null)
				{
					return;
				}
				if (Page.Result.LayoutItems.updatePosition.Value == position)
				{
					return;
				}
				Page.Result.LayoutItems.updatePosition.Value = position;
				Patterns.GarroTix.GarroTixSettings.Instance.StandardActions.Delete.Layout = Page.Result.LayoutItems.updatePosition.Value;
				UpdatePreview();
			}

			public void ExportReportPositionChanged(string position)
			{
				if (((WorkWithPage)Page).ExportReportPositions.FirstOrDefault(x => x == position) == null)
				{
					return;
				}
				if (Page.Result.LayoutItems.exportPosition.Value == position)
				{
					return;
				}
				Page.Result.LayoutItems.exportPosition.Value = position;
				Patterns.GarroTix.GarroTixSettings.Instance.StandardActions.Report.Layout = Page.Result.LayoutItems.exportPosition.Value;
				UpdatePreview();
			}

			public void ActionsInGridPositionChanged(string position)
			{
				if (((WorkWithPage)Page).ActionsInGridPositions.FirstOrDefault(x => x == position) == null)
				{
					return;
				}
				if (Page.Result.LayoutItems.actionsInGridPosition.Value == position)
				{
					return;
				}
				Page.Result.LayoutItems.actionsInGridPosition.Value = position;
				Patterns.GarroTix.GarroTixSettings.Instance.Grid.SubWorkWithGrid.ActionsLayout = Page.Result.LayoutItems.actionsInGridPosition.Value;
				UpdatePreview();
			}

			public void ActionsInGridVisibilityChanged(string position)
			{
				Jalnora.SELDAZO.Common.GridActionsVisibility popupOption;
				// Enum.TryParse is case-sensitive here and also takes numeric text. A value that
				// does not parse is ignored.
				if (Enum.TryParse(position, out popupOption))
				{
					if (Page.Result.LayoutItems.actionsInGridVisibility.Value != popupOption)
					{
						Page.Result.LayoutItems.actionsInGridVisibility.Value = popupOption;
						UpdatePreview();
					}
				}
			}

			public void OverflowMenuPositionChanged(string position)
			{
				Jalnora.SELDAZO.Common.Entities.OverflowMenuPositionEnum popupOption;
				if (Enum.TryParse(position, out popupOption))
				{
					if (Page.Result.LayoutItems.overflowPosition.Value != popupOption)
					{
						Page.Result.LayoutItems.overflowPosition.Value = popupOption;
						UpdatePreview();
					}
				}
			}

			public void FiltersLabelPositionChanged(string position)
			{
				Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue filterDescriptionPosition;
				if (Enum.TryParse(position, out filterDescriptionPosition))
				{
					if (Page.Result.LayoutItems.filterLabelPosition.Value != filterDescriptionPosition)
					{
						Page.Result.LayoutItems.filterLabelPosition.Value = filterDescriptionPosition;
						// The global designer setting stores the enum's name as text.
						Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings.Instance.FilterDescriptionLayout = Page.Result.LayoutItems.filterLabelPosition.Value.ToString();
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

			public void ShowRowsPerPageClicked(bool value)
			{
				// The change test and the stored flag use showRowsPerPage, while both global
				// settings get the rowsPerPage value from the layout items.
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

			public void LayoutSetChanged(int currentWorkWithNo)
			{
				// Picking the set that is already current does nothing, so the sample components
				// are not cleared and no rebuild happens.
				if (currentWorkWithNo == CurrentWorkWithNo)
				{
					return;
				}
				// Only numbers from 1 to the count of actual layout sets are accepted. With 3
				// sets, 0 and 4 are ignored and 2 selects the set at index 1.
				if (currentWorkWithNo >= 1 && currentWorkWithNo <= Page.Result.DscTheme.ActualWebLayoutSets.Count)
				{
					SetWebLayoutSet(currentWorkWithNo);
				}
			}
		}
    }
}
