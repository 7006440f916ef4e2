/*
 * Drives the "Work with" step of an HTML wizard shown in an embedded browser. The page supplies
 * the option lists for its dropdowns, and its nested JavaScript bridge, registered under the "ww"
 * namespace, receives the user's changes. Each change handler checks the incoming value and
 * ignores it when it equals the current one. Otherwise it stores the value in Result.LayoutItems,
 * copies some values into a global settings singleton, and rebuilds the preview. The selected web
 * layout set is tracked as a one-based number in CurrentWorkWithNo, while the theme looks its sets
 * up by zero-based index.
 */
using System;
using CefSharp;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.BL.Framework.UI;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using GarmeLin.GarroTix;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Resolvers;
using IFrame = CefSharp.IFrame;
using System.Collections.Generic;
using LanviRa.Utils.Design_Systems;
using GarmeLin.RaltaVio;
using WebPanel = Artech.Genexus.Common.Objects.WebPanel;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.ExtensionMethods;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public partial class WorkWithPage : Page
    {
        override public string Description => "Work with";

        override public string Html => WorkWithPageHtml.Html;

        public override void OnActivate()
        {
            Helpers.CheckMasterPage(Result);
            // Adds one to the theme's zero-based index to get the bridge's one-based number.
            // Calling SetWebLayoutSet directly skips the same-number guard in LayoutSetChanged, so
            // every activation rebuilds the preview.
            JavascriptMethodsClass.SetWebLayoutSet(Result.DscTheme.GetWebLayoutSetIndex(Result.SelectedWebLayoutSet) + 1);
            base.OnActivate();
        }

        /// <summary>
        /// These are the choices for the insert position. InsertPositionChanged accepts only
        /// strings found in this list.
        /// </summary>
        public IEnumerable<string> InsertActionPositions => EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue));

        /// <summary>
        /// This list uses the same enum as the insert positions and is what
        /// UpdateDeletePositionChanged checks against.
        /// </summary>
        public IEnumerable<string> UpdateDeletePositions => EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue));

        public IEnumerable<string> ActionsInGridPositions => EnumUtils.InStringClass(typeof(SettingsWWGridElement.ActionsLayoutValue));

        /// <summary>
        /// These are plain enum member names, which is the form ActionsInGridVisibilityChanged
        /// parses back with Enum.TryParse.
        /// </summary>
        public IEnumerable<string> ActionsInGridVisibility => Enum.GetNames(typeof(GridActionsVisibility));

        public IEnumerable<string> ExportReportPositions => EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue));
        public IEnumerable<string> FilterLabelsPositions
            => EnumUtils.InEnum(typeof(DescriptionLayoutValue));

        public IEnumerable<string> OverflowMenuPositions
            => EnumUtils.InEnum(typeof(OverflowMenuPositionEnum));


        private partial class JavascriptMethods : IJavascriptMethods
        {
            public string JsNamespace { get => "ww"; }
            /// <summary>
            /// The property can only be set. The cast throws InvalidCastException unless the parent
            /// is a WorkWithPage.
            /// </summary>
            public WebPage Parent { set => Page = (WorkWithPage)value; }

            public void SetWebLayoutSet(int workWithNo)
            {
                // The number is stored first so that LayoutSetChanged can ignore a repeated
                // selection of the same number.
                CurrentWorkWithNo = workWithNo;

                // The number is one-based, so 2 selects GetWebLayoutSet(1). The set's grid sample
                // layout becomes the web panel in the preview's content placeholder, and the cast
                // requires the provider to be a LanviRaPreviewProvider.
                Page.Result.SelectedWebLayoutSet = Page.Result.DscTheme.GetWebLayoutSet(workWithNo - 1);
                ((LanviRaPreviewProvider)Page.Result.PreviewProvider).ObjectInContentPlaceHolder = (WebPanel)Page.Result.SelectedWebLayoutSet.GridSampleLayout.Get(Context.Model);
                Page.Result.PreviewProvider.ClearSampleComponents();

                // The wait HTML stays in the preview frame until UpdatePreview replaces it through
                // SetHtml.
                Page.SetWaitHtml(Page.PreviewFrame);
                UpdatePreview();
            }

            /// <summary>
            /// Every change handler calls this shared refresh. It recomputes which controls are
            /// enabled and syncs the preview's standard actions with their default modes. It sets
            /// the preview HTML last, so the HTML reflects those updates.
            /// </summary>
            private void UpdatePreview()
            {
                // The export/report position picker is enabled when export is on in the layout
                // items or when the report action's default mode is on.
                Page.SetEnable("ExportReportPositions", Page.Result.LayoutItems.exportEnabled.Value || GarroTixSettings.Instance.StandardActions.Report.DefaultMode);
                // The record count option needs both a record-count textblock in the layout and
                // the grid's DisplayPageCount setting.
                Page.SetEnable("ShowRecordCount", Page.Result.LayoutObject.HasRecordCountTextblock && GarroTixSettings.Instance.Grid.WorkWithGrid.DisplayPageCount);
                Page.SetEnable("ShowGenericFilter", Page.Result.LayoutObject.SupportsGenericFilters);
                // Each action is added when its DefaultMode is true and removed otherwise.
                // Repeated calls therefore always end at the current settings. Export reads
                // GlobalSettings rather than GarroTixSettings.
                AddRemoveAction(GarroTixSettings.Instance.StandardActions.Insert.DefaultMode, "Insert");
                AddRemoveAction(GarroTixSettings.Instance.StandardActions.Update.DefaultMode, "Update");
                AddRemoveAction(GarroTixSettings.Instance.StandardActions.Delete.DefaultMode, "Delete");
                AddRemoveAction(GarroTixSettings.Instance.StandardActions.Display.DefaultMode, "Display");
                AddRemoveAction(GarroTixSettings.Instance.StandardActions.Report.DefaultMode, "Report");
                AddRemoveAction(GlobalSettings.ExportStandardAction.DefaultMode, "Export");
                Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
            }

            private void AddRemoveAction(bool test, string actionName)
            {
                if (test) Page.Result.LayoutPreviewProvider.AddAction(actionName);
                else Page.Result.LayoutPreviewProvider.RemoveAction(actionName);
            }

            public void LayoutSetChanged(string layoutDescription)
            {
                // This maps a description to a one-based number; for example, index 0 becomes 1.
                // An index of -1 would give 0, which the int overload rejects.
                LayoutSetChanged(Page.Result.DscTheme.GetWebLayoutSetIndex(layoutDescription) + 1);
            }
            public void ShowPanelTitleChanged(bool value)
            {
                // The value is stored and the preview refreshed only when the checkbox actually
                // changes.
                if (Page.Result.LayoutItems.showPanelTitle.Value != value)
                {
                    Page.Result.LayoutItems.showPanelTitle.Value = value;
                    UpdatePreview();
                }
            }
            public void InsertPositionChanged(string position)
            {
                // FirstOrDefault returns null when the position is not among the allowed strings,
                // so unknown positions are dropped before any state changes.
                if (((WorkWithPage)Page).InsertActionPositions.FirstOrDefault(x => x == position) == null)
                {
                    return;
                }
                else
                {
                    if (Page.Result.LayoutItems.insertPosition.Value == position)
                        return;
                    Page.Result.LayoutItems.insertPosition.Value = position;
                    // Besides the layout items, the insert position is copied into the
                    // RaltaVioSettings insert action layout.
                    RaltaVioSettings.Instance.StandardActions.Insert.Layout = Page.Result.LayoutItems.insertPosition.Value;
                    UpdatePreview();
                }
            }
            public void UpdateDeletePositionChanged(string position)
            {
                if (((WorkWithPage)Page).UpdateDeletePositions.FirstOrDefault(x => x == position) == null)
                {
                    return;
                }
                else
                {
                    if (Page.Result.LayoutItems.updatePosition.Value == position)
                        return;
                    Page.Result.LayoutItems.updatePosition.Value = position;
                    // The update/delete position is copied into the layout of the Delete action in
                    // GarroTixSettings.
                    GarroTixSettings.Instance.StandardActions.Delete.Layout = Page.Result.LayoutItems.updatePosition.Value;

                    UpdatePreview();
                }
            }
            public void ExportReportPositionChanged(string position)
            {
                if (((WorkWithPage)Page).ExportReportPositions.FirstOrDefault(x => x == position) == null)
                {
                    return;
                }
                else
                {
                    if (Page.Result.LayoutItems.exportPosition.Value == position)
                        return;
                    Page.Result.LayoutItems.exportPosition.Value = position;
                    // The export position is copied into the Report action's layout.
                    GarroTixSettings.Instance.StandardActions.Report.Layout = Page.Result.LayoutItems.exportPosition.Value;

                    UpdatePreview();
                }
            }
            public void ActionsInGridPositionChanged(string position)
            {
                if (((WorkWithPage)Page).ActionsInGridPositions.FirstOrDefault(x => x == position) == null)
                {
                    return;
                }
                else
                {
                    if (Page.Result.LayoutItems.actionsInGridPosition.Value == position)
                        return;
                    Page.Result.LayoutItems.actionsInGridPosition.Value = position;
                    // The grid actions position is copied into the SubWorkWithGrid ActionsLayout
                    // setting.
                    GarroTixSettings.Instance.Grid.SubWorkWithGrid.ActionsLayout = Page.Result.LayoutItems.actionsInGridPosition.Value;

                    UpdatePreview();
                }
            }
            public void ActionsInGridVisibilityChanged(string position)
            {
                // Strings that fail to parse as GridActionsVisibility are ignored.
                if (!Enum.TryParse(position, out GridActionsVisibility eValue)) { return; }
                if (Page.Result.LayoutItems.actionsInGridVisibility.Value == eValue) { return; }
                {
                    Page.Result.LayoutItems.actionsInGridVisibility.Value = eValue;
                    UpdatePreview();
                }

            }

            public void OverflowMenuPositionChanged(string position)
            {
                // Strings that fail to parse as OverflowMenuPositionEnum leave the current
                // position and the preview unchanged.
                if (!Enum.TryParse(position, out OverflowMenuPositionEnum i)) { return; }
                if (Page.Result.LayoutItems.overflowPosition.Value == i) { return; }
                {
                    Page.Result.LayoutItems.overflowPosition.Value = i;
                    UpdatePreview();
                }

            }
            public void FiltersLabelPositionChanged(string position)
            {
                if (!Enum.TryParse(position, out DescriptionLayoutValue value)) { return; }
                if (Page.Result.LayoutItems.filterLabelPosition.Value == value) { return; }

                Page.Result.LayoutItems.filterLabelPosition.Value = value;
                // The designer setting stores the enum member's name as a string.
                WebPanelDesignerSettings.Instance.FilterDescriptionLayout = Page.Result.LayoutItems.filterLabelPosition.Value.ToString();
                UpdatePreview();
            }

            public void DisplayEnabledClicked(bool value)
            {
                // This flag is only stored in the layout items; the refresh does the rest.
                if (Page.Result.LayoutItems.displayActionEnabled.Value == value) return;
                Page.Result.LayoutItems.displayActionEnabled.Value = value;
                UpdatePreview();
            }
            public void ExportEnabledClicked(bool value)
            {
                // Besides being stored, this flag feeds the enablement of ExportReportPositions in
                // UpdatePreview.
                if (Page.Result.LayoutItems.exportEnabled.Value == value) return;
                Page.Result.LayoutItems.exportEnabled.Value = value;
                UpdatePreview();
            }
            public void ReportEnabledClicked(bool value)
            {
                if (Page.Result.LayoutItems.reportEnabled.Value == value) return;
                Page.Result.LayoutItems.reportEnabled.Value = value;
                UpdatePreview();
            }
            public void ColumnSelectionEnabledClicked(bool value)
            {
                if (Page.Result.LayoutItems.columnSelectionEnabled.Value == value) return;
                Page.Result.LayoutItems.columnSelectionEnabled.Value = value;
                UpdatePreview();
            }
            public void ShowRowsPerPageClicked(bool value)
            {
                // This flag lives on Result itself rather than in LayoutItems.
                if (Page.Result.showRowsPerPage == value) return;
                Page.Result.showRowsPerPage = value;
                // After a change, the current rowsPerPage value is copied into both settings
                // singletons, whether the flag was turned on or off.
                WebPanelDesignerSettings.Instance.PageDefaultOptions = Page.Result.LayoutItems.rowsPerPage.Value;
                RaltaVioSettings.Instance.Grid.PageDefaultOptions = Page.Result.LayoutItems.rowsPerPage.Value;
                UpdatePreview();
            }
            public void ShowPageCountClicked(bool value)
            {
                // A repeated click with the same value neither stores anything nor rebuilds the
                // preview.
                if (Page.Result.LayoutItems.showPageCount.Value == value) return;
                Page.Result.LayoutItems.showPageCount.Value = value;
                UpdatePreview();
            }
            public void ShowRecordCountClicked(bool value)
            {
                if (Page.Result.LayoutItems.showRecordCount.Value == value) return;
                Page.Result.LayoutItems.showRecordCount.Value = value;
                UpdatePreview();
            }
            public void ShowGenericFilterClicked(bool value)
            {
                // The generic filter flag is stored even when ShowGenericFilter was disabled by
                // UpdatePreview.
                if (Page.Result.LayoutItems.showGenericFilter.Value == value) return;
                Page.Result.LayoutItems.showGenericFilter.Value = value;
                UpdatePreview();
            }

            /// <summary>
            /// This checks a one-based number. Repeats, numbers below 1 and numbers above the count
            /// of ActualWebLayoutSets are ignored; with three sets, 3 is accepted and 4 is dropped.
            /// </summary>
            public void LayoutSetChanged(int currentWorkWithNo)
            {
                if (currentWorkWithNo == CurrentWorkWithNo) return; // Do not refresh when same layoutSet is selected
                if (currentWorkWithNo < 1) { return; } // Do not allow number<1
                if (currentWorkWithNo > Page.Result.DscTheme.ActualWebLayoutSets.Count)
                {
                    return;
                }
                SetWebLayoutSet(currentWorkWithNo);
            }
        }
    }
}
