/*
 * Drives a wizard page where the user picks a web layout set and adjusts grid and action options
 * while an HTML preview updates. The page's markup calls the nested JavascriptMethods object under
 * the "ww" namespace. Each handler compares the incoming value with the one held in Result,
 * returns early when nothing changed or the value is not among those offered, and stores it.
 * Several handlers also copy the value into a global settings singleton, and all of them then
 * rebuild the preview. OnActivate seeds the selection from Result.SelectedWebLayoutSet, and the
 * combobox properties supply the option lists the handlers validate against.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using GarmeLin.SELDAZO.Common;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using GarmeLin.RaltaVio;
using LanviRa.Utils.UI.Controls;


using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;

using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using GarmeLin.GarroTix;
using Jalnora.Common.Factories;
using Jalnora.Architecture.Common.Objects.UI;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using CefSharp.WinForms;
using CefSharp;
using LanviRa.Utils.Serialization.Configuration.Migration.Objects;
using CefSharp.DevTools.Network;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class WorkWithPage : Page
    {
        #region Properties
        /// <summary>
        /// Script-callable handlers whose state lives in the owning page's Result, except
        /// CurrentWorkWithNo.
        /// </summary>
        private class JavascriptMethods : IJavascriptMethods
		{
		    private Page Page;
		    /// <summary>
		    /// 1-based number of the selected layout set; it stays 0 until SetWebLayoutSet first
		    /// runs.
		    /// </summary>
		    private int CurrentWorkWithNo;

		    public string JsNamespace => "ww";
		    /// <summary>
		    /// Assigned by the host; a parent of any other page type makes this cast throw.
		    /// </summary>
		    public WebPage Parent { set => Page = (WorkWithPage)value; }

		    /// <summary>
		    /// Makes set number workWithNo current with no equality check, so OnActivate always
		    /// rebuilds it. The number is 1-based: 1 selects index 0 of the theme's layout sets.
		    /// The set's grid sample layout becomes the object in the preview placeholder and
		    /// earlier sample components are cleared. Then the wait HTML fills the preview frame
		    /// until UpdatePreview replaces it.
		    /// </summary>
		    public void SetWebLayoutSet(int workWithNo)
		    {
                CurrentWorkWithNo = workWithNo;
                ((WorkWithPage)Page).Result.SelectedWebLayoutSet = ((WorkWithPage)Page).Result.DscTheme.GetWebLayoutSet(CurrentWorkWithNo - 1);
                ((WorkWithPage)Page).Result.PreviewProvider.ObjectInContentPlaceHolder = (WebPanel)((WorkWithPage)Page).Result.SelectedWebLayoutSet.GridSampleLayout.Get(Context.Model);
                ((WorkWithPage)Page).Result.PreviewProvider.ClearSampleComponents();
                ((WorkWithPage)Page).SetWaitHtml(Page.PreviewFrame);
                UpdatePreview();
            }
            /// <summary>
            /// Recomputes the enable state of three controls, syncs the preview's action list with
            /// the standard action defaults, and pushes fresh preview HTML. Handlers call it after
            /// storing their value, so the preview reflects the new state.
            /// </summary>
            private void UpdatePreview()
            {
                var generalActions = GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions;

                // Update combos enable state
                Page.SetEnable("ExportReportPositions", ((WorkWithPage)Page).Result.LayoutItems.exportEnabled.Value || generalActions.Report.DefaultMode);
                // Record count can be toggled only when the layout has a record count textblock
                // and the grid setting displays the page count. The export/report position combo
                // above is enabled when export is enabled or report is on by default.
                Page.SetEnable("ShowRecordCount", ((WorkWithPage)Page).Result.LayoutObject.HasRecordCountTextblock && GarmeLin.GarroTix.GarroTixSettings.Instance.Grid.WorkWithGrid.DisplayPageCount);
                Page.SetEnable("ShowGenericFilter", ((WorkWithPage)Page).Result.LayoutObject.SupportsGenericFilters);

                // Each standard action whose default mode is false is removed from the preview and
                // each true one is added. Export reads its default from GlobalSettings rather than
                // from the StandardActions set.
                AddRemoveAction(generalActions.Insert.DefaultMode, "Insert");
                AddRemoveAction(generalActions.Update.DefaultMode, "Update");
                AddRemoveAction(generalActions.Delete.DefaultMode, "Delete");
                AddRemoveAction(generalActions.Display.DefaultMode, "Display");
                AddRemoveAction(generalActions.Report.DefaultMode, "Report");
                AddRemoveAction(GarmeLin.GarroTix.GlobalSettings.ExportStandardAction.DefaultMode, "Export");
                Page.SetHtml(Helpers.GetPreviewHtml(((WorkWithPage)Page).Result), Page.PreviewFrame);
            }

            private void AddRemoveAction(bool test, string actionName)
			{
				if (!test)
				{
                    ((WorkWithPage)Page).Result.LayoutPreviewProvider.RemoveAction(actionName);
				}
				else
				{
                    ((WorkWithPage)Page).Result.LayoutPreviewProvider.AddAction(actionName);
                }

            }
            #region Javascript methods
			/// <summary>
			/// Maps the description to a 0-based index and shifts it to the 1-based number the int
			/// overload expects. If the index came back as -1, the result 0 would fail that
			/// overload's range check and nothing would change.
			/// </summary>
			public void LayoutSetChanged(string layoutDescription) { LayoutSetChanged(((WorkWithPage)Page).Result.DscTheme.GetWebLayoutSetIndex(layoutDescription) + 1); }

			public void ShowPanelTitleChanged(bool value)
			{
				if (((WorkWithPage)Page).Result.LayoutItems.showPanelTitle.Value == value)
				{
					return;
				}

				((WorkWithPage)Page).Result.LayoutItems.showPanelTitle.Value = value;
				UpdatePreview();
			}

			public void InsertPositionChanged(string position)
			{
				if (((WorkWithPage)Page).Result.LayoutItems.insertPosition.Value == position)
				{
					return;
				}

				// Only a position listed in InsertActionPositions is accepted; any other string is
				// ignored without touching the preview. An accepted value is also written to the
				// Insert layout in RaltaVioSettings.
				if (((WorkWithPage)Page).InsertActionPositions.FirstOrDefault(x => x == position) != null)
				{
					((WorkWithPage)Page).Result.LayoutItems.insertPosition.Value = position;
				    GarmeLin.RaltaVio.RaltaVioSettings.Instance.StandardActions.Insert.Layout = ((WorkWithPage)Page).Result.LayoutItems.insertPosition.Value;
					UpdatePreview();
				}
			}

			public void UpdateDeletePositionChanged(string position)
			{
				if (((WorkWithPage)Page).Result.LayoutItems.updatePosition.Value == position)
				{
					return;
				}

				// Once found among UpdateDeletePositions, the value is stored as updatePosition
				// and mirrored into the Delete action layout of GarroTixSettings.
				if (((WorkWithPage)Page).UpdateDeletePositions.FirstOrDefault(x => x == position) != null)
				{
					((WorkWithPage)Page).Result.LayoutItems.updatePosition.Value = position;
				    GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Delete.Layout = ((WorkWithPage)Page).Result.LayoutItems.updatePosition.Value;
					UpdatePreview();
				}
			}

			public void ExportReportPositionChanged(string position)
			{
				if (((WorkWithPage)Page).Result.LayoutItems.exportPosition.Value == position)
				{
					return;
				}

				// The export position must be one of ExportReportPositions; it is mirrored into
				// the Report action layout.
				if (((WorkWithPage)Page).ExportReportPositions.FirstOrDefault(x => x == position) != null)
				{
					((WorkWithPage)Page).Result.LayoutItems.exportPosition.Value = position;
				    GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Report.Layout = ((WorkWithPage)Page).Result.LayoutItems.exportPosition.Value;
					UpdatePreview();
				}
			}

			public void ActionsInGridPositionChanged(string position)
			{
				if (((WorkWithPage)Page).Result.LayoutItems.actionsInGridPosition.Value == position)
				{
					return;
				}

				// An accepted value is mirrored into the SubWorkWithGrid actions layout of the
				// global grid settings.
				if (((WorkWithPage)Page).ActionsInGridPositions.FirstOrDefault(x => x == position) != null)
				{
					((WorkWithPage)Page).Result.LayoutItems.actionsInGridPosition.Value = position;
				    GarmeLin.GarroTix.GarroTixSettings.Instance.Grid.SubWorkWithGrid.ActionsLayout = ((WorkWithPage)Page).Result.LayoutItems.actionsInGridPosition.Value;
					UpdatePreview();
				}
			}

			public void ActionsInGridVisibilityChanged(string position)
			{
				GridActionsVisibility layoutValue;
				// Strings that do not parse as a GridActionsVisibility are ignored. The combo's
				// options are that enum's own names, so any listed option parses.
				if (!Enum.TryParse<GridActionsVisibility>(position, out layoutValue))
				{
					return;
				}

				if (((WorkWithPage)Page).Result.LayoutItems.actionsInGridVisibility.Value == layoutValue)
				{
					return;
				}

				((WorkWithPage)Page).Result.LayoutItems.actionsInGridVisibility.Value = layoutValue;
				UpdatePreview();
			}

			public void OverflowMenuPositionChanged(string position)
			{
				OverflowMenuPositionEnum layoutValue;
				// Unparseable overflow positions are dropped before any comparison with the stored
				// value.
				if (!Enum.TryParse<OverflowMenuPositionEnum>(position, out layoutValue))
				{
					return;
				}

				if (((WorkWithPage)Page).Result.LayoutItems.overflowPosition.Value == layoutValue)
				{
					return;
				}

				((WorkWithPage)Page).Result.LayoutItems.overflowPosition.Value = layoutValue;
				UpdatePreview();
			}
            public void FiltersLabelPositionChanged(string position)
            {
                DescriptionLayoutValue layoutValue;
                if (!Enum.TryParse<DescriptionLayoutValue>(position, out layoutValue))
                {
                    return;
                }

                if (((WorkWithPage)Page).Result.LayoutItems.filterLabelPosition.Value == layoutValue)
                {
                    return;
                }

                ((WorkWithPage)Page).Result.LayoutItems.filterLabelPosition.Value = layoutValue;
                // The designer setting keeps the enum member's name as a string, produced by
                // ToString.
                WebPanelDesignerSettings.Instance.FilterDescriptionLayout = ((WorkWithPage)Page).Result.LayoutItems.filterLabelPosition.Value.ToString();
                UpdatePreview();
            }
            #endregion
            #region Style Checkboxes
            public void DisplayEnabledClicked(bool value)
			{
				if (((WorkWithPage)Page).Result.LayoutItems.displayActionEnabled.Value == value)
				{
					return;
				}

				((WorkWithPage)Page).Result.LayoutItems.displayActionEnabled.Value = value;
				UpdatePreview();
			}

			public void ExportEnabledClicked(bool value)
			{
				if (((WorkWithPage)Page).Result.LayoutItems.exportEnabled.Value == value)
				{
					return;
				}

				((WorkWithPage)Page).Result.LayoutItems.exportEnabled.Value = value;
				UpdatePreview();
			}

			public void ReportEnabledClicked(bool value)
			{
				if (((WorkWithPage)Page).Result.LayoutItems.reportEnabled.Value == value)
				{
					return;
				}

				((WorkWithPage)Page).Result.LayoutItems.reportEnabled.Value = value;
				UpdatePreview();
			}

			public void ColumnSelectionEnabledClicked(bool value)
			{
				if (((WorkWithPage)Page).Result.LayoutItems.columnSelectionEnabled.Value == value)
				{
					return;
				}

				((WorkWithPage)Page).Result.LayoutItems.columnSelectionEnabled.Value = value;
                UpdatePreview();
            }

			public void ShowRowsPerPageClicked(bool value)
			{
				// Compares and stores Result.showRowsPerPage. Then the current
				// LayoutItems.rowsPerPage value is copied into both the designer and the RaltaVio
				// grid PageDefaultOptions.
				if (((WorkWithPage)Page).Result.showRowsPerPage == value)
					return;

                ((WorkWithPage)Page).Result.showRowsPerPage = value;
                WebPanelDesignerSettings.Instance.PageDefaultOptions = ((WorkWithPage)Page).Result.LayoutItems.rowsPerPage.Value;
                RaltaVioSettings.Instance.Grid.PageDefaultOptions = ((WorkWithPage)Page).Result.LayoutItems.rowsPerPage.Value;
                UpdatePreview();
            }

			public void ShowPageCountClicked(bool value)
			{
				if (((WorkWithPage)Page).Result.LayoutItems.showPageCount.Value == value)
				{
					return;
				}

				((WorkWithPage)Page).Result.LayoutItems.showPageCount.Value = value;
				UpdatePreview();
			}

			public void ShowRecordCountClicked(bool value)
			{
				if (((WorkWithPage)Page).Result.LayoutItems.showRecordCount.Value == value)
				{
					return;
				}

				((WorkWithPage)Page).Result.LayoutItems.showRecordCount.Value = value;
				UpdatePreview();
			}

			public void ShowGenericFilterClicked(bool value)
			{
				if (((WorkWithPage)Page).Result.LayoutItems.showGenericFilter.Value == value)
				{
					return;
				}

				((WorkWithPage)Page).Result.LayoutItems.showGenericFilter.Value = value;
				UpdatePreview();
			}
            #endregion
            /// <summary>
            /// Ignores a repeat of the current number and any number outside
            /// 1..ActualWebLayoutSets.Count. With three sets, 0 and 4 are rejected while 2 switches
            /// to the second set.
            /// </summary>
            public void LayoutSetChanged(int currentWorkWithNo)
			{
			    if (currentWorkWithNo == CurrentWorkWithNo)
			        return;

				if (currentWorkWithNo < 1 || currentWorkWithNo > ((WorkWithPage)Page).Result.DscTheme.ActualWebLayoutSets.Count)
				{
					return;
				}

				SetWebLayoutSet(currentWorkWithNo);
			}            
        }

        /// <summary>
        /// Title shown for this wizard step; the step's markup comes from WorkWithPageHtml.
        /// </summary>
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
		/// Checks the master page first, then reselects the layout set already in Result so the
		/// preview is rebuilt each time the page is shown, all before base activation.
		/// </summary>
		public override void OnActivate()
		{
		    Helpers.CheckMasterPage(Result);
            // Index 0 becomes workWithNo 1, matching SetWebLayoutSet's 1-based numbering.
            int workWithNo = Result.DscTheme.GetWebLayoutSetIndex(Result.SelectedWebLayoutSet) + 1;
            JavascriptMethodsClass.SetWebLayoutSet(workWithNo);
            base.OnActivate();
		}
	    #endregion
        #region Comboboxes
        /// <summary>
        /// The insert, update/delete and export/report combos share the
        /// SettingsActionElement.LayoutValue option list. Each getter calls EnumUtils again on
        /// every access, and the position handlers check membership against the result.
        /// </summary>
        public IEnumerable<string> InsertActionPositions
		{
			get
			{
				return EnumUtils.InStringClass(typeof(GarmeLin.GarroTix.SettingsActionElement.LayoutValue));
			}
		}

		public IEnumerable<string> UpdateDeletePositions
		{
			get
			{
				return EnumUtils.InStringClass(typeof(GarmeLin.GarroTix.SettingsActionElement.LayoutValue));
			}
		}

		public IEnumerable<string> ActionsInGridPositions
		{
			get
			{
				return EnumUtils.InStringClass(typeof(GarmeLin.GarroTix.SettingsWWGridElement.ActionsLayoutValue));
			}
		}

		/// <summary>
		/// Names come straight from GridActionsVisibility, matching the Enum.TryParse in
		/// ActionsInGridVisibilityChanged.
		/// </summary>
		public IEnumerable<string> ActionsInGridVisibility
		{
			get
			{
				return Enum.GetNames(typeof(Jalnora.SELDAZO.Common.GridActionsVisibility));
			}
		}

		public IEnumerable<string> ExportReportPositions
		{
			get
			{
				return EnumUtils.InStringClass(typeof(GarmeLin.GarroTix.SettingsActionElement.LayoutValue));
			}
		}

        /// <summary>
        /// The filter label and overflow menu lists come from EnumUtils.InEnum, and their handlers
        /// accept a value only if it parses to the same enum.
        /// </summary>
        public IEnumerable<string> FilterLabelsPositions
        {
            get
            {
                return EnumUtils.InEnum(typeof(Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue));
            }
        }

		public IEnumerable<string> OverflowMenuPositions
		{
			get
			{
				return EnumUtils.InEnum(typeof(Jalnora.SELDAZO.Common.Entities.OverflowMenuPositionEnum));
			}
		}
		#endregion
    }
}
