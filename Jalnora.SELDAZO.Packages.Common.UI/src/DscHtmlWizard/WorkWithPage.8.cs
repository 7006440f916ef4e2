/*
 * Drives the "Work with" step of an HTML wizard, where the user picks a web layout set and grid,
 * action and filter options while an embedded preview redraws. The page's script calls
 * JavascriptMethods through the "ww" namespace. Each handler writes the new choice into the shared
 * Result and then redraws the preview through UpdatePreview. Choosing a layout set also swaps the
 * sample web panel in the preview provider before that redraw. Position handlers accept only
 * values from the string lists this page exposes, and handlers for enum values accept only text
 * that Enum.TryParse can read.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using CefSharp;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils.UI;
using GarmeLin.GarroTix;
using Jalnora.SELDAZO.Common.Resolvers;
using static GarmeLin.GarroTix.SettingsActionElement;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public partial class WorkWithPage : Page
    {
        public override string Description => "Work with";

        public override string Html => WorkWithPageHtml.Html;

        /// <summary>
        /// Runs each time the page is shown. It applies the layout set currently stored in Result
        /// by calling SetWebLayoutSet directly rather than LayoutSetChanged, so the preview is
        /// rebuilt even when the number matches the one already held.
        /// </summary>
        public override void OnActivate()
        {
            Helpers.CheckMasterPage(Result);
            // GetWebLayoutSetIndex gives a zero-based index, and the script side works with
            // one-based numbers, so 1 is added. For example, index 0 becomes work-with number 1,
            // and SetWebLayoutSet later subtracts 1 again to look the set up.
            JavascriptMethodsClass.SetWebLayoutSet(Result.DscTheme.GetWebLayoutSetIndex(Result.SelectedWebLayoutSet) + 1);
            base.OnActivate();
        }

        private partial class JavascriptMethods : WebPage.IJavascriptMethods
        {
            public string JsNamespace => "ww";

            /// <summary>
            /// The setter casts to WorkWithPage, so assigning any other WebPage type throws
            /// InvalidCastException.
            /// </summary>
            public WebPage Parent
            {
                get => Page;
                set => Page = (WorkWithPage)value;
            }

            /// <summary>
            /// Expects a one-based number already checked by the caller. It stores the number,
            /// selects the matching layout set, and sets that set's grid sample layout as the web
            /// panel shown in the preview placeholder. It then clears earlier sample components and
            /// shows the wait HTML in the preview frame until UpdatePreview writes the final
            /// markup.
            /// </summary>
            public void SetWebLayoutSet(int workWithNo)
            {
                CurrentWorkWithNo = workWithNo;
                Page.Result.SelectedWebLayoutSet = Page.Result.DscTheme.GetWebLayoutSet(CurrentWorkWithNo - 1);
                var provider = (LanviRaPreviewProvider)Page.Result.PreviewProvider;
                // The cast assumes Result.PreviewProvider is a LanviRaPreviewProvider and that the
                // grid sample layout resolves to a WebPanel. Otherwise this line throws.
                provider.ObjectInContentPlaceHolder = (WebPanel)Page.Result.SelectedWebLayoutSet.GridSampleLayout.Get(LanviRa.Utils.Context.Model);
                provider.ClearSampleComponents();
                Page.SetWaitHtml(Page.PreviewFrame);
                UpdatePreview();
            }

            /// <summary>
            /// Called after every accepted change. It refreshes which option controls are enabled,
            /// syncs the six standard actions into the layout preview, and finally renders the
            /// whole preview HTML into the frame.
            /// </summary>
            private void UpdatePreview()
            {
                var workWithItems = GarroTixSettings.Instance.StandardActions;

                // The export/report position selector stays enabled while export is turned on in
                // this wizard or the report action is on by default in the global settings.
                Parent.SetEnable("ExportReportPositions", Page.Result.LayoutItems.exportEnabled.Value || workWithItems.Report.DefaultMode);
                Parent.SetEnable("ShowRecordCount", Page.Result.LayoutObject.HasRecordCountTextblock && GarroTixSettings.Instance.Grid.WorkWithGrid.DisplayPageCount);
                Parent.SetEnable("ShowGenericFilter", Page.Result.LayoutObject.SupportsGenericFilters);

                // Which actions appear in the preview follows the default modes in the global
                // standard-action settings, not the per-layout enabled flags that the click
                // handlers store.
                AddRemoveAction(workWithItems.Insert.DefaultMode, "Insert");
                AddRemoveAction(workWithItems.Update.DefaultMode, "Update");
                AddRemoveAction(workWithItems.Delete.DefaultMode, "Delete");
                AddRemoveAction(workWithItems.Display.DefaultMode, "Display");
                AddRemoveAction(workWithItems.Report.DefaultMode, "Report");
                AddRemoveAction(workWithItems.Export.DefaultMode, "Export");

                Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
            }

            private void AddRemoveAction(bool test, string actionName)
            {
                if (test)
                    Page.Result.LayoutPreviewProvider.AddAction(actionName);
                else
                    Page.Result.LayoutPreviewProvider.RemoveAction(actionName);
            }

            /// <summary>
            /// Looks up the layout set by its description and forwards the one-based number. For
            /// example, a description at index 2 becomes 3, which passes the range check below.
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
            /// An unchanged value is ignored so the preview is not redrawn. A new value must match
            /// an entry in InsertActionPositions exactly; otherwise FirstOrDefault returns null and
            /// the value is dropped.
            /// </summary>
            public void InsertPositionChanged(string position)
            {
                if (Page.Result.LayoutItems.insertPosition.Value != position)
                {
                    if (Page.InsertActionPositions.FirstOrDefault(x => x == position) == null)
                        return;
                    Page.Result.LayoutItems.insertPosition.Value = position;
                    UpdatePreview();
                }
            }

            /// <summary>
            /// Validated against UpdateDeletePositions, one shared setting for both the update and
            /// delete actions, with the same ignore-unchanged and reject-unknown rules as the
            /// insert position.
            /// </summary>
            public void UpdateDeletePositionChanged(string position)
            {
                if (Page.Result.LayoutItems.updatePosition.Value != position)
                {
                    if (Page.UpdateDeletePositions.FirstOrDefault(x => x == position) == null)
                        return;
                    Page.Result.LayoutItems.updatePosition.Value = position;
                    UpdatePreview();
                }
            }

            public void ExportReportPositionChanged(string position)
            {
                if (Page.Result.LayoutItems.exportPosition.Value != position)
                {
                    if (Page.ExportReportPositions.FirstOrDefault(x => x == position) == null)
                        return;
                    Page.Result.LayoutItems.exportPosition.Value = position;
                    UpdatePreview();
                }
            }

            public void ActionsInGridPositionChanged(string position)
            {
                if (Page.Result.LayoutItems.actionsInGridPosition.Value != position)
                {
                    if (Page.ActionsInGridPositions.FirstOrDefault(x => x == position) == null)
                        return;
                    Page.Result.LayoutItems.actionsInGridPosition.Value = position;
                    UpdatePreview();
                }
            }

            /// <summary>
            /// Text that Enum.TryParse cannot read is ignored. The parse is case-sensitive, and
            /// plain numeric text is also accepted by TryParse.
            /// </summary>
            public void ActionsInGridVisibilityChanged(string position)
            {
                Jalnora.SELDAZO.Common.GridActionsVisibility value;
                if (!Enum.TryParse(position, out value))
                    return;

                if (Page.Result.LayoutItems.actionsInGridVisibility.Value != value)
                {
                    Page.Result.LayoutItems.actionsInGridVisibility.Value = value;
                    UpdatePreview();
                }
            }

            /// <summary>
            /// Validated only by parsing into the enum, not against the OverflowMenuPositions list.
            /// </summary>
            public void OverflowMenuPositionChanged(string position)
            {
                Jalnora.SELDAZO.Common.Entities.OverflowMenuPositionEnum value;
                if (!Enum.TryParse(position, out value))
                    return;

                if (Page.Result.LayoutItems.overflowPosition.Value != value)
                {
                    Page.Result.LayoutItems.overflowPosition.Value = value;
                    UpdatePreview();
                }
            }

            public void FiltersLabelPositionChanged(string position)
            {
                Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue value;
                if (!Enum.TryParse(position, out value))
                    return;

                if (Page.Result.LayoutItems.filterLabelPosition.Value != value)
                {
                    Page.Result.LayoutItems.filterLabelPosition.Value = value;
                    UpdatePreview();
                }
            }

            /// <summary>
            /// Each click handler writes and redraws only when the value really changes, so
            /// repeated events from the page cost nothing.
            /// </summary>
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
            /// The rows-per-page flag is kept directly on Result rather than in LayoutItems.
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
            /// Ignores numbers outside 1 to the count of actual layout sets, and ignores the set
            /// already shown. For example, with three sets, 0 and 4 are dropped, and 2 reloads the
            /// preview only if 2 is not current.
            /// </summary>
            public void LayoutSetChanged(int currentWorkWithNo)
            {
                if (currentWorkWithNo >= 1 && currentWorkWithNo <= Page.Result.DscTheme.ActualWebLayoutSets.Count)
                {
                    if (currentWorkWithNo == CurrentWorkWithNo)
                        return;

                    SetWebLayoutSet(currentWorkWithNo);
                }
            }

            public JavascriptMethods() { }
        }

        /// <summary>
        /// The insert, update/delete and export/report position lists are all built from
        /// SettingsActionElement.LayoutValue, so the three selectors offer the same choices.
        /// </summary>
        public IEnumerable<string> InsertActionPositions => typeof(SettingsActionElement.LayoutValue).InStringClass();
        public IEnumerable<string> UpdateDeletePositions => typeof(SettingsActionElement.LayoutValue).InStringClass();
        public IEnumerable<string> ActionsInGridPositions => typeof(SettingsWWGridElement.ActionsLayoutValue).InStringClass();
        /// <summary>
        /// Built with Enum.GetNames so the offered names are exactly the strings that
        /// ActionsInGridVisibilityChanged can parse back.
        /// </summary>
        public IEnumerable<string> ActionsInGridVisibility => Enum.GetNames(typeof(Jalnora.SELDAZO.Common.GridActionsVisibility));
        public IEnumerable<string> ExportReportPositions => typeof(SettingsActionElement.LayoutValue).InStringClass();
        public IEnumerable<string> FilterLabelsPositions => typeof(Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue).InEnum();
        public IEnumerable<string> OverflowMenuPositions => typeof(Jalnora.SELDAZO.Common.Entities.OverflowMenuPositionEnum).InEnum();
    }

}
