/*
 * Drives a wizard page where the user picks a web layout set and tunes work-with grid options
 * while an HTML preview refreshes. OnActivate checks the master page and then selects the current
 * layout set through the nested JavascriptMethods class, passing a 1-based set number.
 * JavascriptMethods holds the listeners the page script calls. Most of them compare the incoming
 * value with the one stored in Result.LayoutItems or Result, store it, sometimes copy it into a
 * global settings singleton, and then call UpdatePreview. The position list properties supply the
 * choices shown to the user and also serve as whitelists that reject unknown position strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
    using Artech.Architecture.Common.Objects;
    using Artech.Genexus.Common.Objects;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.Entities;
    using Jalnora.SELDAZO.Common.Resolvers;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using GarmeLin.GarroTix;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public partial class WorkWithPage : Page
    {
        public override string Html => WorkWithPageHtml.Html;

        public override string Description => "Work with";

        public override void OnActivate()
        {
            Helpers.CheckMasterPage(Result);
            ((JavascriptMethods)JavascriptMethodsClass).SetWebLayoutSet(Result.DscTheme.GetWebLayoutSetIndex(Result.SelectedWebLayoutSet) + 1);
            // The base activation runs only after the layout set and preview have been prepared.
            base.OnActivate();
        }

        /// <summary>
        /// Allowed insert positions, taken from the string constants of
        /// SettingsActionElement.LayoutValue; InsertPositionChanged drops any value not in this
        /// sequence.
        /// </summary>
        public IEnumerable<string> InsertActionPositions
        {
            get { return EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue)); }
        }

        /// <summary>
        /// Built from the same LayoutValue constants as the insert list, but
        /// UpdateDeletePositionChanged checks against this property.
        /// </summary>
        public IEnumerable<string> UpdateDeletePositions
        {
            get { return EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue)); }
        }

        public IEnumerable<string> ActionsInGridPositions
        {
            // Whitelist for ActionsInGridPositionChanged, taken from
            // SettingsWWGridElement.ActionsLayoutValue rather than the action layout constants.
            get { return EnumUtils.InStringClass(typeof(SettingsWWGridElement.ActionsLayoutValue)); }
        }

        public IEnumerable<string> ActionsInGridVisibility
        {
            // The choices are the raw enum member names, but ActionsInGridVisibilityChanged parses
            // its input with Enum.TryParse instead of checking this list.
            get { return Enum.GetNames(typeof(GridActionsVisibility)); }
        }

        public IEnumerable<string> ExportReportPositions
        {
            get { return EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue)); }
        }

        public IEnumerable<string> FilterLabelsPositions
        {
            // Choices come from the DescriptionLayoutValue enum, which FiltersLabelPositionChanged
            // also parses incoming values into.
            get { return EnumUtils.InEnum(typeof(DescriptionLayoutValue)); }
        }

        public IEnumerable<string> OverflowMenuPositions
        {
            get { return EnumUtils.InEnum(typeof(OverflowMenuPositionEnum)); }
        }

        private partial class JavascriptMethods : WebPage.IJavascriptMethods
        {
            public string JsNamespace => "ww";

            public WebPage Parent
            {
                // Setter only; the cast throws InvalidCastException for any other WebPage type.
                // Every listener dereferences Page, so it must be set before the script calls in.
                set { this.Page = (WorkWithPage)value; }
            }

            //LISTENERS 
            public void SetWebLayoutSet(int workWithNo)
            {
                CurrentWorkWithNo = workWithNo;
                Page.Result.SelectedWebLayoutSet = Page.Result.DscTheme.GetWebLayoutSet(CurrentWorkWithNo - 1);
                // The sample layout is resolved against the current model, so the preview shows
                // that model's objects inside the content placeholder.
                Page.Result.PreviewProvider.ObjectInContentPlaceHolder = Page.Result.SelectedWebLayoutSet.GridSampleLayout.Get(Context.Model);
                Page.Result.PreviewProvider.ClearSampleComponents();
                Page.SetWaitHtml(Page.PreviewFrame);

                UpdatePreview();
            }

            /// <summary>
            /// This is the one re-render path. It recomputes which controls are enabled, syncs the
            /// standard actions on the layout preview and then writes the new preview HTML.
            /// </summary>
            private void UpdatePreview()
            {
                // The export/report position control stays usable while either export is enabled
                // for this page or report actions are on by default.
                Page.SetEnable("ExportReportPositions", Page.Result.LayoutItems.exportEnabled.Value || GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Report.DefaultMode);
                // Record count can only be offered when the layout object has a record count
                // textblock and the work-with grid setting shows the page count.
                Page.SetEnable("ShowRecordCount", Page.Result.LayoutObject.HasRecordCountTextblock && GarmeLin.GarroTix.GarroTixSettings.Instance.Grid.WorkWithGrid.DisplayPageCount);
                Page.SetEnable("ShowGenericFilter", Page.Result.LayoutObject.SupportsGenericFilters);
                // Each standard action is added or removed according to its global DefaultMode
                // flag, not the per-page LayoutItems toggles. Export reads GlobalSettings instead
                // of the GarroTix settings instance.
                AddRemoveAction(GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Insert.DefaultMode, "Insert");
                AddRemoveAction(GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Update.DefaultMode, "Update");
                AddRemoveAction(GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Delete.DefaultMode, "Delete");
                AddRemoveAction(GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Display.DefaultMode, "Display");
                AddRemoveAction(GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Report.DefaultMode, "Report");
                AddRemoveAction(GarmeLin.GarroTix.GlobalSettings.ExportStandardAction.DefaultMode, "Export");
                // Rendering comes last so the HTML reflects the enable states and action changes
                // made above.
                Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
            }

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
                // The description is mapped to a 1-based number and the int overload does the
                // range check. An index of -1 would become 0, which that check's > 0 test rejects.
                LayoutSetChanged(Page.Result.DscTheme.GetWebLayoutSetIndex(layoutDescription) + 1);
            }

            public void ShowPanelTitleChanged(bool value)
            {
                // Like the toggles below, this re-renders only when the value actually changes, so
                // repeated identical calls cost nothing.
                if (Page.Result.LayoutItems.showPanelTitle.Value != value)
                {
                    Page.Result.LayoutItems.showPanelTitle.Value = value;
                    UpdatePreview();
                }
            }

            public void InsertPositionChanged(string position)
            {
                if (Page.Result.LayoutItems.insertPosition.Value != position)
                {
                    // FirstOrDefault on strings returns null when nothing matches, so an unknown
                    // or null position returns without storing anything.
                    if (Page.InsertActionPositions.FirstOrDefault(x => x == position) == null)
                    {
                        return;
                    }

                    Page.Result.LayoutItems.insertPosition.Value = position;
                    // The chosen position is also copied into the Insert layout of the RaltaVio
                    // settings singleton.
                    GarmeLin.RaltaVio.RaltaVioSettings.Instance.StandardActions.Insert.Layout = Page.Result.LayoutItems.insertPosition.Value;
                    UpdatePreview();
                }
            }

            public void UpdateDeletePositionChanged(string position)
            {
                if (Page.Result.LayoutItems.updatePosition.Value != position)
                {
                    if (Page.UpdateDeletePositions.FirstOrDefault(x => x == position) == null)
                    {
                        return;
                    }

                    Page.Result.LayoutItems.updatePosition.Value = position;
                    // One position serves update and delete. Only the Delete layout in the
                    // GarroTix settings is written here.
                    GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Delete.Layout = Page.Result.LayoutItems.updatePosition.Value;
                    UpdatePreview();
                }
            }

            public void ExportReportPositionChanged(string position)
            {
                if (Page.Result.LayoutItems.exportPosition.Value != position)
                {
                    if (Page.ExportReportPositions.FirstOrDefault(x => x == position) == null)
                    {
                        return;
                    }

                    Page.Result.LayoutItems.exportPosition.Value = position;
                    // The export position is copied into the Report action layout of the GarroTix
                    // settings.
                    GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Report.Layout = Page.Result.LayoutItems.exportPosition.Value;
                    UpdatePreview();
                }
            }

            public void ActionsInGridPositionChanged(string position)
            {
                if (Page.Result.LayoutItems.actionsInGridPosition.Value != position)
                {
                    if (Page.ActionsInGridPositions.FirstOrDefault(x => x == position) == null)
                    {
                        return;
                    }

                    Page.Result.LayoutItems.actionsInGridPosition.Value = position;
                    // The grid actions position is copied into the sub work-with grid's
                    // ActionsLayout setting.
                    GarmeLin.GarroTix.GarroTixSettings.Instance.Grid.SubWorkWithGrid.ActionsLayout = Page.Result.LayoutItems.actionsInGridPosition.Value;
                    UpdatePreview();
                }
            }

            public void ActionsInGridVisibilityChanged(string position)
            {
                // The parameter holds a visibility name. Input that Enum.TryParse cannot parse is
                // ignored silently, and TryParse also accepts numeric strings.
                if (Enum.TryParse(position, out GridActionsVisibility gridActionsVisibility))
                {
                    if (Page.Result.LayoutItems.actionsInGridVisibility.Value != gridActionsVisibility)
                    {
                        Page.Result.LayoutItems.actionsInGridVisibility.Value = gridActionsVisibility;
                        UpdatePreview();
                    }
                }
            }

            public void OverflowMenuPositionChanged(string position)
            {
                // Works the same way as the visibility listener. Input that does not parse leaves
                // the stored position and the preview unchanged.
                if (Enum.TryParse(position, out OverflowMenuPositionEnum overflowMenuPosition))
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
                if (Enum.TryParse(position, out DescriptionLayoutValue filterLabelPosition))
                {
                    if (Page.Result.LayoutItems.filterLabelPosition.Value != filterLabelPosition)
                    {
                        Page.Result.LayoutItems.filterLabelPosition.Value = filterLabelPosition;
                        // The designer setting stores the enum member name as a string, not the
                        // enum value.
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
                // Besides the preview, this flag controls whether ExportReportPositions is enabled
                // in UpdatePreview.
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
                // The check uses Result.showRowsPerPage instead of a LayoutItems field. On a
                // change, the current rowsPerPage value, not the flag, is pushed into both the
                // designer and RaltaVio grid page options.
                if (Page.Result.showRowsPerPage != value)
                {
                    Page.Result.showRowsPerPage = value;
                    Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings.Instance.PageDefaultOptions = Page.Result.LayoutItems.rowsPerPage.Value;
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

            /// <summary>
            /// The number must lie between 1 and the number of actual web layout sets and differ
            /// from the current one. With three sets, 0, 4 or the current number do nothing.
            /// </summary>
            public void LayoutSetChanged(int currentWorkWithNo)
            {
                if (currentWorkWithNo > 0 && currentWorkWithNo != CurrentWorkWithNo && currentWorkWithNo <= Page.Result.DscTheme.ActualWebLayoutSets.Count())
                {
                    SetWebLayoutSet(currentWorkWithNo);
                }
            }
        }
    }
}
