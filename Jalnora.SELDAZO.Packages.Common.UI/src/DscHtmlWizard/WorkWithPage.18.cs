/*
 * Drives the "Work with" step of an HTML wizard, where the user picks a web layout set and sets
 * positions and toggles for standard actions, grid actions, filters and paging. The page supplies
 * option lists as strings for its markup, and the nested JavascriptMethods class receives the
 * script callbacks. Each callback writes the new choice into the wizard's Result, and some also
 * write it into global settings singletons. The callback then re-renders the preview through
 * UpdatePreview. Handlers return early when the value is unchanged or not allowed, so the preview
 * is rebuilt only on a real change. Activation syncs the selected layout set into the script
 * through SetWebLayoutSet, which also repoints the preview provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using Jalnora.SELDAZO.DesignSystemCfgGen.DszHtmlWizard;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Resources;
using Jalnora.SELDAZO.DesignSystemCfgGen.Common.NodesOM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.SELDAZOUtils;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using GarmeLin.GarroTix;
using GarmeLin.GarroTix.Interfaces;
using GarmeLin.RaltaVio;
using LanviRa.Utils.UI.SelectorDialogs;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public partial class WorkWithPage : Page
    {
        /// <summary>
        /// Title text for this wizard step.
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
                // The page markup comes from the generated WorkWithPageHtml class rather than
                // being built here.
                return WorkWithPageHtml.Html;
            }
        }

        public override void OnActivate()
        {
            // The master page check runs before the layout set index is read from Result.
            Helpers.CheckMasterPage(Result);

            // GetWebLayoutSetIndex is used as a zero-based index, paired with GetWebLayoutSet(n -
            // 1) in SetWebLayoutSet.
            var workWithNo = Result.DscTheme.GetWebLayoutSetIndex(Result.SelectedWebLayoutSet);

            // Adds 1 because SetWebLayoutSet takes a one-based number: index 0 becomes 1, and
            // SetWebLayoutSet turns it back into GetWebLayoutSet(0).
            JavascriptMethodsClass.SetWebLayoutSet(workWithNo + 1);

            base.OnActivate();
        }

        /// <summary>
        /// The insert, update/delete and export/report lists all come from the same LayoutValue
        /// type. Each list fills a selector and also acts as the allow-list that its change handler
        /// checks.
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
                return EnumUtils.InStringClass(typeof(SettingsWWGridElement.ActionsLayoutValue));
            }
        }

        public IEnumerable<string> ActionsInGridVisibility
        {
            get
            {
                // Gives the declared names, which ActionsInGridVisibilityChanged parses back with
                // Enum.TryParse.
                return Enum.GetNames(typeof(GridActionsVisibility));
            }
        }

        public IEnumerable<string> ExportReportPositions
        {
            get
            {
                return EnumUtils.InStringClass(typeof(GarmeLin.GarroTix.SettingsActionElement.LayoutValue));                
            }
        }

        public IEnumerable<string> FilterLabelsPositions
        {
            get
            {
                return EnumUtils.InEnum(typeof(DescriptionLayoutValue));
            }
        }

        public IEnumerable<string> OverflowMenuPositions
        {
            get
            {
                return EnumUtils.InEnum(typeof(OverflowMenuPositionEnum));
            }
        }

        private partial class JavascriptMethods : WebPage.IJavascriptMethods
        {
            /// <summary>
            /// Namespace name handed to the WebPage infrastructure for these script-callable
            /// methods.
            /// </summary>
            public string JsNamespace
            {
                get
                {
                    return "ww";
                }
            }

            /// <summary>
            /// The cast throws if the parent is not a WorkWithPage. Parent must be set before any
            /// other member runs, because every member goes through Page.
            /// </summary>
            public WebPage Parent
            {
                set
                {
                    Page = (WorkWithPage)value;
                }
            }

            public void SetWebLayoutSet(int workWithNo)
            {
                // Stores the one-based number before conversion, so LayoutSetChanged(int) can skip
                // repeats by comparing against it.
                CurrentWorkWithNo = workWithNo;

                // Converts the one-based number back to the zero-based index used by
                // GetWebLayoutSet.
                Page.Result.SelectedWebLayoutSet = Page.Result.DscTheme.GetWebLayoutSet(CurrentWorkWithNo - 1);

                ((LanviRaPreviewProvider)Page.Result.PreviewProvider).ObjectInContentPlaceHolder = (Jalnora.Genexus.Common.Objects.WebPanel)Page.Result.SelectedWebLayoutSet.GridSampleLayout.Get(LanviRa.Utils.Context.Model);
                ((LanviRaPreviewProvider)Page.Result.PreviewProvider).ClearSampleComponents();

                // Shows the wait markup in the preview frame first, because the preview is rebuilt
                // synchronously just below.
                Page.SetWaitHtml(Page.PreviewFrame);

                UpdatePreview();
            }

            private void UpdatePreview()
            {
                var Settings = GarroTixSettings.Instance;

                // Export/report positions stay selectable if export is enabled in the layout items
                // or the report action is on by default.
                Page.SetEnable("ExportReportPositions", Page.Result.LayoutItems.exportEnabled.Value || Settings.StandardActions.Report.DefaultMode);
                // The record count option needs both a record count textblock in the layout object
                // and the work-with grid's DisplayPageCount setting.
                Page.SetEnable("ShowRecordCount", Page.Result.LayoutObject.HasRecordCountTextblock && Settings.Grid.WorkWithGrid.DisplayPageCount);
                Page.SetEnable("ShowGenericFilter", Page.Result.LayoutObject.SupportsGenericFilters);
                
                // Each standard action is added to or removed from the layout preview to match its
                // DefaultMode. Export reads GlobalSettings instead of the GarroTix settings.
                AddRemoveAction(Settings.StandardActions.Insert.DefaultMode, "Insert");
                AddRemoveAction(Settings.StandardActions.Update.DefaultMode, "Update");
                AddRemoveAction(Settings.StandardActions.Delete.DefaultMode, "Delete");
                AddRemoveAction(Settings.StandardActions.Display.DefaultMode, "Display");
                AddRemoveAction(Settings.StandardActions.Report.DefaultMode, "Report");
                AddRemoveAction(GlobalSettings.ExportStandardAction.DefaultMode, "Export");

                // Rendered last, so the HTML reflects the enable states and action set chosen
                // above.
                Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
            }

            /// <summary>
            /// Adds the named action when test is true and removes it otherwise. The preview
            /// therefore matches test regardless of earlier calls.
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

            /// <summary>
            /// Maps a description to its zero-based index plus 1. The int overload rejects any
            /// result outside 1..ActualWebLayoutSets.Count.
            /// </summary>
            public void LayoutSetChanged(string layoutDescription)
            {
                LayoutSetChanged(Page.Result.DscTheme.GetWebLayoutSetIndex(layoutDescription) + 1);
            }

            public void ShowPanelTitleChanged(bool value)
            {
                if (Page.Result.LayoutItems.showPanelTitle.Value == value)
                    return;

                Page.Result.LayoutItems.showPanelTitle.Value = value;

                UpdatePreview();
            }

            /// <summary>
            /// The pattern shared by the position handlers: ignore an unchanged value, then ignore
            /// any string not found in the allowed list. Only then store it in Result, persist it
            /// to settings and refresh.
            /// </summary>
            public void InsertPositionChanged(string position)
            {
                if (Page.Result.LayoutItems.insertPosition.Value == position)
                    return;

                // Exact, case-sensitive string match against the allowed positions; FirstOrDefault
                // returns null when none matches.
                if (Page.InsertActionPositions.FirstOrDefault(x => x == position) == null)
                {
                    return;
                }

                Page.Result.LayoutItems.insertPosition.Value = position;
                // The insert position is persisted to the RaltaVio settings singleton, while the
                // other position handlers write to GarroTix settings.
                RaltaVioSettings.Instance.StandardActions.Insert.Layout = position;
                
                UpdatePreview();
            }

            public void UpdateDeletePositionChanged(string position)
            {
                if (Page.Result.LayoutItems.updatePosition.Value == position)
                    return;

                if (Page.UpdateDeletePositions.FirstOrDefault(x => x == position) == null)
                {
                    return;
                }

                Page.Result.LayoutItems.updatePosition.Value = position;
                // The update/delete choice is stored as updatePosition in Result and written to
                // the Delete action's layout setting.
                GarroTixSettings.Instance.StandardActions.Delete.Layout = position;

                UpdatePreview();
            }

            public void ExportReportPositionChanged(string position)
            {
                if (Page.Result.LayoutItems.exportPosition.Value == position)
                    return;

                if (Page.ExportReportPositions.FirstOrDefault(x => x == position) == null)
                {
                    return;
                }

                Page.Result.LayoutItems.exportPosition.Value = position;
                // The export position is written to the Report action's layout setting.
                GarroTixSettings.Instance.StandardActions.Report.Layout = position;

                UpdatePreview();
            }

            public void ActionsInGridPositionChanged(string position)
            {
                if (Page.Result.LayoutItems.actionsInGridPosition.Value == position)
                    return;

                if (Page.ActionsInGridPositions.FirstOrDefault(x => x == position) == null)
                {
                    return;
                }

                Page.Result.LayoutItems.actionsInGridPosition.Value = position;
                // The grid actions position is persisted to the sub work-with grid settings, not
                // to the work-with grid.
                GarroTixSettings.Instance.Grid.SubWorkWithGrid.ActionsLayout = position;

                UpdatePreview();
            }
            
            public void ActionsInGridVisibilityChanged(string position)
            {
                GridActionsVisibility newOption;

                // Enum.TryParse here is case-sensitive on names, and a string it cannot parse
                // leaves the current choice untouched.
                if (!Enum.TryParse(position, out newOption))
                {
                    return;
                }

                // Visibility is kept only in Result. No settings singleton is updated.
                if (Page.Result.LayoutItems.actionsInGridVisibility.Value == newOption)
                    return;

                Page.Result.LayoutItems.actionsInGridVisibility.Value = newOption;

                UpdatePreview();
            }

            public void OverflowMenuPositionChanged(string position)
            {
                OverflowMenuPositionEnum newOption;

                if (!Enum.TryParse(position, out newOption))
                {
                    return;
                }

                // The overflow menu position is also kept only in Result.
                if (Page.Result.LayoutItems.overflowPosition.Value == newOption)
                    return;

                Page.Result.LayoutItems.overflowPosition.Value = newOption;

                UpdatePreview();
            }

            public void FiltersLabelPositionChanged(string position)
            {
                DescriptionLayoutValue newLayout;
                if (!Enum.TryParse(position, out newLayout))
                {
                    return;
                }
                if (Page.Result.LayoutItems.filterLabelPosition.Value == newLayout)
                    return;

                Page.Result.LayoutItems.filterLabelPosition.Value = newLayout;
                // Persists the parsed value's name, so the stored string matches a name from the
                // DescriptionLayoutValue enum.
                WebPanelDesignerSettings.Instance.FilterDescriptionLayout =
                    Page.Result.LayoutItems.filterLabelPosition.Value.ToString();
                UpdatePreview();
            }

            /// <summary>
            /// The enable toggles below change only Result's layout items before the refresh; none
            /// writes global settings.
            /// </summary>
            public void DisplayEnabledClicked(bool value)
            {
                if (Page.Result.LayoutItems.displayActionEnabled.Value == value)
                    return;

                Page.Result.LayoutItems.displayActionEnabled.Value = value;

                UpdatePreview();
            }

            public void ExportEnabledClicked(bool value)
            {
                if (Page.Result.LayoutItems.exportEnabled.Value == value)
                    return;

                Page.Result.LayoutItems.exportEnabled.Value = value;

                UpdatePreview();
            }

            public void ReportEnabledClicked(bool value)
            {
                if (Page.Result.LayoutItems.reportEnabled.Value == value)
                    return;

                Page.Result.LayoutItems.reportEnabled.Value = value;

                UpdatePreview();
            }

            public void ColumnSelectionEnabledClicked(bool value)
            {
                if (Page.Result.LayoutItems.columnSelectionEnabled.Value == value)
                    return;

                Page.Result.LayoutItems.columnSelectionEnabled.Value = value;

                UpdatePreview();
            }

            public void ShowRowsPerPageClicked(bool value)
            {
                // Unlike the other toggles, this flag is a field directly on Result, not a
                // LayoutItems value.
                if (Page.Result.showRowsPerPage == value)
                    return;
                Page.Result.showRowsPerPage = value;
                // Copies the current rowsPerPage layout value into both designer settings objects
                // on every real change of the flag.
                WebPanelDesignerSettings.Instance.PageDefaultOptions = Page.Result.LayoutItems.rowsPerPage.Value;
                RaltaVioSettings.Instance.Grid.PageDefaultOptions = Page.Result.LayoutItems.rowsPerPage.Value;
                UpdatePreview();
            }

            public void ShowPageCountClicked(bool value)
            {
                if (Page.Result.LayoutItems.showPageCount.Value == value)
                    return;

                Page.Result.LayoutItems.showPageCount.Value = value;

                UpdatePreview();
            }

            public void ShowRecordCountClicked(bool value)
            {
                if (Page.Result.LayoutItems.showRecordCount.Value == value)
                    return;

                Page.Result.LayoutItems.showRecordCount.Value = value;

                UpdatePreview();
            }

            public void ShowGenericFilterClicked(bool value)
            {
                if (Page.Result.LayoutItems.showGenericFilter.Value == value)
                    return;

                Page.Result.LayoutItems.showGenericFilter.Value = value;
                
                UpdatePreview();
            }

            public void LayoutSetChanged(int currentWorkWithNo)
            {
                // Valid numbers are 1..Count: with 3 layout sets, 0 and 4 are ignored and 1
                // through 3 pass.
                if (currentWorkWithNo < 1 || currentWorkWithNo > Page.Result.DscTheme.ActualWebLayoutSets.Count)
                    return;

                // Re-selecting the current set is skipped, which avoids resetting the preview
                // components and rebuilding the preview.
                if (currentWorkWithNo == CurrentWorkWithNo)
                    return;

                SetWebLayoutSet(currentWorkWithNo);
            }
        }
    }
}
