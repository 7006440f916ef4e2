/*
 * Drives the "Work with" step of the wizard. The page supplies the option lists for its dropdowns
 * and activates a nested handler object that reports "ww" as its script namespace and receives
 * each user change. The Changed and Clicked handlers ignore input that is not a listed option or
 * equals the stored value. Otherwise they write it into Result.LayoutItems, and some also write it
 * into global settings singletons, then rebuild the preview. The chosen web layout set is held
 * both as a 1-based number in the handler and as the set object in Result.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using GarmeLin.GarroTix;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.Controls;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class WorkWithPage: Page
    {
        public override string Description => "Work with";
        public override string Html => WorkWithPageHtml.Html;
        public override void OnActivate()
        {
            // The handler works with 1-based numbers, so the set's index is passed plus one.
            // SetWebLayoutSet is called directly rather than through LayoutSetChanged, so the
            // preview is rebuilt on every activation even when the set is unchanged.
            Helpers.CheckMasterPage(Result);
            ((JavascriptMethods)JavascriptMethodsClass).SetWebLayoutSet(Result.DscTheme.GetWebLayoutSetIndex(Result.SelectedWebLayoutSet)+1);
            base.OnActivate();
        }
        /// <summary>
        /// These lists fill the dropdowns and are also the whitelist the position handlers check
        /// input against; three of them come from the same SettingsActionElement.LayoutValue type.
        /// </summary>
        public IEnumerable<string> InsertActionPositions => EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue));
        public IEnumerable<string> UpdateDeletePositions => EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue));
        public IEnumerable<string> ActionsInGridPositions => EnumUtils.InStringClass(typeof(SettingsWWGridElement.ActionsLayoutValue));
        /// <summary>
        /// Built from enum member names, matching the Enum.TryParse check in
        /// ActionsInGridVisibilityChanged.
        /// </summary>
        public IEnumerable<string> ActionsInGridVisibility => Enum.GetNames(typeof(GridActionsVisibility));
        public IEnumerable<string> ExportReportPositions => EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue));
        public IEnumerable<string> FilterLabelsPositions => EnumUtils.InEnum(typeof(DescriptionLayoutValue));
        private class JavascriptMethods : WebPage.IJavascriptMethods
        {
            /// <summary>
            /// Assigned only through the Parent setter; every handler reads it, so Parent must be
            /// set before any call.
            /// </summary>
            private WorkWithPage Page;
            /// <summary>
            /// 1-based number of the active layout set; it starts at 0, so the first valid
            /// LayoutSetChanged call always proceeds.
            /// </summary>
            private int CurrentWorkWithNo;
            public string JsNamespace => "ww";
            /// <summary>
            /// The cast throws InvalidCastException if any WebPage other than a WorkWithPage is
            /// assigned.
            /// </summary>
            public WebPage Parent { set => Page = (WorkWithPage)value; }
            public void SetWebLayoutSet(int workWithNo)
            {
                CurrentWorkWithNo = workWithNo;
                // Converts back to a 0-based index: number 2 selects GetWebLayoutSet(1).
                Page.Result.SelectedWebLayoutSet = Page.Result.DscTheme.GetWebLayoutSet(CurrentWorkWithNo-1);
                // Replacing the sample object makes earlier sample components stale, so they are
                // cleared next, before the preview is shown.
                Page.Result.PreviewProvider.ObjectInContentPlaceHolder = Page.Result.SelectedWebLayoutSet.GridSampleLayout.Get(Context.Model);
                Page.Result.PreviewProvider.ClearSampleComponents();
                // The wait content occupies the preview frame until UpdatePreview replaces it with
                // the new HTML.
                Page.SetWaitHtml(Page.PreviewFrame);
                UpdatePreview();
            }
            private void UpdatePreview()
            {
                // Export/report positions stay editable when export is enabled in LayoutItems or
                // the report action's default mode is on in the global settings.
                Page.SetEnable("ExportReportPositions", Page.Result.LayoutItems.exportEnabled.Value || GarroTixSettings.Instance.StandardActions.Report.DefaultMode);
                // Record count is offered only when the layout object has the textblock and the
                // grid setting shows page counts.
                Page.SetEnable("ShowRecordCount", Page.Result.LayoutObject.HasRecordCountTextblock && GarroTixSettings.Instance.Grid.WorkWithGrid.DisplayPageCount);
                Page.SetEnable("ShowGenericFilter", Page.Result.LayoutObject.SupportsGenericFilters);
                // The preview's action set follows the global DefaultMode flags, not the
                // per-wizard LayoutItems values.
                AddRemoveAction(GarroTixSettings.Instance.StandardActions.Insert.DefaultMode, "Insert");
                AddRemoveAction(GarroTixSettings.Instance.StandardActions.Update.DefaultMode, "Update");
                AddRemoveAction(GarroTixSettings.Instance.StandardActions.Delete.DefaultMode, "Delete");
                AddRemoveAction(GarroTixSettings.Instance.StandardActions.Display.DefaultMode, "Display");
                AddRemoveAction(GarroTixSettings.Instance.StandardActions.Report.DefaultMode, "Report");
                AddRemoveAction(GlobalSettings.ExportStandardAction.DefaultMode, "Export");
                // Rendered last so the HTML reflects the enable states and action changes made
                // above.
                Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
            }
            private void AddRemoveAction(bool test, string actionName)
            {
                // True adds the named action to the preview, false removes it.
                if (test) Page.Result.LayoutPreviewProvider.AddAction(actionName);
                else Page.Result.LayoutPreviewProvider.RemoveAction(actionName);
            }
            public void LayoutSetChanged(string layoutDescription)
            {
                // Maps the description to a 1-based number. The int overload's range check rejects
                // anything below 1 or above the set count.
                LayoutSetChanged(Page.Result.DscTheme.GetWebLayoutSetIndex(layoutDescription) + 1);
            }
            public void ShowPanelTitleChanged(bool value)
            {
                // Skipping equal values avoids a needless preview rebuild.
                if (Page.Result.LayoutItems.showPanelTitle.Value == value) //Check if value was changed
                    return;
                Page.Result.LayoutItems.showPanelTitle.Value = value;

                UpdatePreview();
            }

            public void InsertPositionChanged(string position)
            {
                // The position must appear in the offered list; a null or unknown string returns
                // here because FirstOrDefault then yields null.
                if (Page.InsertActionPositions.FirstOrDefault(x => x == position) == null) return;
                if (Page.Result.LayoutItems.insertPosition.Value == position) return; //Check if value was changed
                Page.Result.LayoutItems.insertPosition.Value = position;
                // The chosen insert position is also copied into the RaltaVioSettings
                // insert-action layout.
                GarmeLin.RaltaVio.RaltaVioSettings.Instance.StandardActions.Insert.Layout = Page.Result.LayoutItems.insertPosition.Value;
                UpdatePreview();
            }
            public void UpdateDeletePositionChanged(string position)
            {
                if (Page.UpdateDeletePositions.FirstOrDefault(x => x == position) == null) return;
                if (Page.Result.LayoutItems.updatePosition.Value == position) return; //Check if value was changed
                Page.Result.LayoutItems.updatePosition.Value = position;
                // The single update/delete position is copied into the global delete-action
                // layout.
                GarroTixSettings.Instance.StandardActions.Delete.Layout = Page.Result.LayoutItems.updatePosition.Value;

                UpdatePreview();
            }
            public void ExportReportPositionChanged(string position)
            {
                if (Page.ExportReportPositions.FirstOrDefault(x => x == position) == null) return;
                if (Page.Result.LayoutItems.exportPosition.Value == position) return; //Check if value was changed
                Page.Result.LayoutItems.exportPosition.Value = position;
                GarroTixSettings.Instance.StandardActions.Report.Layout = Page.Result.LayoutItems.exportPosition.Value;

                UpdatePreview();
            }
            public void ActionsInGridPositionChanged(string position)
            {
                if (Page.ActionsInGridPositions.FirstOrDefault(x => x == position) == null) return;
                if (Page.Result.LayoutItems.actionsInGridPosition.Value == position) return; //Check if value was changed
                // Unlike the other position handlers, this stores the value only in LayoutItems.
                Page.Result.LayoutItems.actionsInGridPosition.Value = position;
                
                UpdatePreview();
            }

            public void ActionsInGridVisibilityChanged(string position)
            {
                // The string must parse as a GridActionsVisibility value, matched
                // case-sensitively; otherwise nothing changes.
                if (!Enum.TryParse(position, out GridActionsVisibility value)) return;
                if (Page.Result.LayoutItems.actionsInGridVisibility.Value == value) return; //Check if value was changed
                Page.Result.LayoutItems.actionsInGridVisibility.Value = value;
                UpdatePreview();
            }

            public void FiltersLabelPositionChanged(string position)
            {
                if (!Enum.TryParse(position, out DescriptionLayoutValue value)) return;
                if (Page.Result.LayoutItems.filterLabelPosition.Value == value) return; //Check if value was changed
                Page.Result.LayoutItems.filterLabelPosition.Value = value;
                // The enum is stored in the designer settings by its member name.
                WebPanelDesignerSettings.Instance.FilterDescriptionLayout = Page.Result.LayoutItems.filterLabelPosition.Value.ToString();
                UpdatePreview();
            }

            public void DisplayEnabledClicked(bool value)
            {
                if (Page.Result.LayoutItems.displayActionEnabled.Value == value) //Check if value was changed
                    return;
                Page.Result.LayoutItems.displayActionEnabled.Value = value;
                UpdatePreview();
            }
            public void ExportEnabledClicked(bool value)
            {
                if (Page.Result.LayoutItems.exportEnabled.Value == value) //Check if value was changed
                    return;
                Page.Result.LayoutItems.exportEnabled.Value = value;
                UpdatePreview();
            }

            public void ReportEnabledClicked(bool value)
            {
                if (Page.Result.LayoutItems.reportEnabled.Value == value) //Check if value was changed
                    return;
                Page.Result.LayoutItems.reportEnabled.Value = value;
                UpdatePreview();
            }

            public void ColumnSelectionEnabledClicked(bool value)
            {
                if (Page.Result.LayoutItems.columnSelectionEnabled.Value == value) //Check if value was changed
                    return;
                Page.Result.LayoutItems.columnSelectionEnabled.Value = value;
                UpdatePreview();
            }

            public void ShowRowsPerPageClicked(bool value)
            {
                // The comparison and write use Result.showRowsPerPage, while both settings
                // singletons receive the rowsPerPage item's current value.
                if (Page.Result.showRowsPerPage == value) //Check if value was changed
                    return;
                Page.Result.showRowsPerPage = value;
                WebPanelDesignerSettings.Instance.PageDefaultOptions = Page.Result.LayoutItems.rowsPerPage.Value;
                GarmeLin.RaltaVio.RaltaVioSettings.Instance.Grid.PageDefaultOptions = Page.Result.LayoutItems.rowsPerPage.Value;
                UpdatePreview();
            }

            public void ShowPageCountClicked(bool value)
            {
                if (Page.Result.LayoutItems.showPageCount.Value == value) //Check if value was changed
                    return;
                Page.Result.LayoutItems.showPageCount.Value = value;
                UpdatePreview();
            }

            public void ShowRecordCountClicked(bool value)
            {
                if (Page.Result.LayoutItems.showRecordCount.Value == value) //Check if value was changed
                    return;
                Page.Result.LayoutItems.showRecordCount.Value = value;
                UpdatePreview();
            }

            public void ShowGenericFilterClicked(bool value)
            {
                if (Page.Result.LayoutItems.showGenericFilter.Value == value) //Check if value was changed
                    return;
                Page.Result.LayoutItems.showGenericFilter.Value = value;
                UpdatePreview();
            }
            public void LayoutSetChanged(int currentWorkWithNo)
            {
                // Rejects numbers outside 1..ActualWebLayoutSets.Count; for example, with three
                // sets, 0 and 4 are ignored.
                if (currentWorkWithNo < 1 || currentWorkWithNo > Page.Result.DscTheme.ActualWebLayoutSets.Count) return;
                // Reselecting the active set returns here, which avoids clearing and reloading the
                // preview.
                if (currentWorkWithNo == CurrentWorkWithNo) return;
                SetWebLayoutSet(currentWorkWithNo);
            }
        }
    }
}
