/*
 * Drives the "Work with" step of an HTML wizard. In this step a grid-page layout set and its
 * action, filter and paging options are chosen while a browser preview is redrawn. The page class
 * supplies its title, its HTML and the option lists it shows, and on activation it selects the
 * current layout set through the nested JavascriptMethods class. Page script calls that class
 * under the "ww" namespace, and each handler checks its input, stores it on the shared wizard
 * Result, sometimes copies it to a global settings singleton, then redraws the preview. Every
 * handler reads Page, which the Parent setter assigns, so that setter has to run first.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using GarmeLin.GarroTix;
using CefSharp;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Entities;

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

        public override string Html
        {
            get
            {
                return this.WorkWithPageHtml.Html;
            }
        }

        /// <summary>
        /// Runs the master-page check, then turns the stored layout set into a 1-based number and
        /// passes it to SetWebLayoutSet, which redraws the preview, all before the base activation.
        /// For example, a selected set at index 2 becomes number 3.
        /// </summary>
        public override void OnActivate()
        {
            Helpers.CheckMasterPage(this.Result);
            ((JavascriptMethods)this.JavascriptMethodsClass).SetWebLayoutSet(this.Result.Theme.GetWebLayoutSetIndex(this.Result.SelectedWebLayoutSet) + 1);
            base.OnActivate();
        }

        /// <summary>
        /// Each list gives the value names the page offers for one option. The position handlers
        /// below accept only strings found in the matching list, while the visibility and
        /// filter-label handlers parse against the enum instead.
        /// </summary>
        public IEnumerable<string> InsertActionPositions { get => EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue)); }
        public IEnumerable<string> UpdateDeletePositions { get => EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue)); }
        public IEnumerable<string> ActionsInGridPositions { get => EnumUtils.InStringClass(typeof(SettingsWWGridElement.ActionsLayoutValue)); }
        public IEnumerable<string> ActionsInGridVisibility { get => Enum.GetNames(typeof(GridActionsVisibility)); }
        public IEnumerable<string> ExportReportPositions { get => EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue)); }
        public IEnumerable<string> FilterLabelsPositions { get => EnumUtils.InEnum(typeof(Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue)); }

        private partial class JavascriptMethods : WebPage.IJavascriptMethods
        {
            /// <summary>
            /// Namespace under which page script reaches these methods.
            /// </summary>
            public string JsNamespace { get => "ww"; }
            /// <summary>
            /// Write-only link back to the owning page; the value is cast through object to
            /// WorkWithPage.
            /// </summary>
            public WebPage Parent { set => this.Page = (WorkWithPage)(object)value; }

            /// <summary>
            /// workWithNo is 1-based, because the set is read at workWithNo - 1, so 1 selects the
            /// first set. The number is kept in CurrentWorkWithNo so LayoutSetChanged can skip a
            /// repeated choice.
            /// </summary>
            public void SetWebLayoutSet(int workWithNo)
            {
                this.CurrentWorkWithNo = workWithNo;
                this.Page.Result.SelectedWebLayoutSet = this.Page.Result.Theme.GetWebLayoutSet(this.CurrentWorkWithNo - 1);
                // Puts the chosen set's grid sample layout, resolved against the current model,
                // into the preview's content placeholder as a WebPanel. The sample components
                // built for the previous set are then dropped.
                this.Page.Result.PreviewProvider.ObjectInContentPlaceHolder = (WebPanel)this.Page.Result.SelectedWebLayoutSet.GridSampleLayout.Get(LanviRa.Utils.Context.Model);
                this.Page.Result.PreviewProvider.ClearSampleComponents();
                // Shows the waiting HTML in the preview frame before the preview is rebuilt.
                this.Page.SetWaitHtml(this.Page.PreviewFrame);
                this.UpdatePreview();
            }

            /// <summary>
            /// Rebuilds the preview from the current state: it sets which controls are enabled,
            /// syncs the standard actions into the layout preview and writes the rendered HTML into
            /// the preview frame. Every handler ends here after a real change.
            /// </summary>
            private void UpdatePreview()
            {
                // The export/report position stays enabled when export is on in Result or the
                // report action's default mode is set. The record count needs both the layout's
                // record-count textblock and the page-count grid setting.
                this.Page.SetEnable("ExportReportPositions", this.Page.Result.exportEnabled.Value || GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Report.DefaultMode);
                this.Page.SetEnable("ShowRecordCount", this.Page.Result.LayoutObject.HasRecordCountTextblock && GarmeLin.GarroTix.GarroTixSettings.Instance.Grid.WorkWithGrid.DisplayPageCount);
                this.Page.SetEnable("ShowGenericFilter", this.Page.Result.LayoutObject.SupportsGenericFilters);

                // Action presence follows the global default modes, not the Result flags: true
                // adds the named action and false removes it.
                AddRemoveAction(GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Insert.DefaultMode, "Insert");
                AddRemoveAction(GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Update.DefaultMode, "Update");
                AddRemoveAction(GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Delete.DefaultMode, "Delete");
                AddRemoveAction(GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Display.DefaultMode, "Display");
                AddRemoveAction(GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Report.DefaultMode, "Report");
                AddRemoveAction(GarmeLin.GarroTix.GlobalSettings.ExportStandardAction.DefaultMode, "Export");

                this.Page.SetHtml(Helpers.GetPreviewHtmlNoHighlight(this.Page.Result), this.Page.PreviewFrame);
            }

            private void AddRemoveAction(bool test, string actionName)
            {
                if (test)
                {
                    this.Page.Result.LayoutPreviewProvider.AddAction(actionName);
                }
                else
                {
                    this.Page.Result.LayoutPreviewProvider.RemoveAction(actionName);
                }
            }

            /// <summary>
            /// Maps a layout description to its 1-based number and hands it to the numeric
            /// overload, which does the range checks. If the lookup gives -1, the number is 0 and
            /// is ignored.
            /// </summary>
            public void LayoutSetChanged(string layoutDescription)
            {
                LayoutSetChanged(this.Page.Result.Theme.GetWebLayoutSetIndex(layoutDescription) + 1);
            }

            /// <summary>
            /// The boolean handlers share one pattern: an unchanged value causes no redraw,
            /// otherwise the value is stored and the preview redrawn.
            /// </summary>
            public void ShowPanelTitleChanged(bool value)
            {
                if (this.Page.Result.showPanelTitle.Value == value)
                {
                    return;
                }

                this.Page.Result.showPanelTitle.Value = value;
                UpdatePreview();
            }

            public void InsertPositionChanged(string position)
            {
                // A position missing from the offered list is ignored, and so is null when the
                // list holds no null. Only known layout values reach Result and the settings.
                if (Page.InsertActionPositions.FirstOrDefault(x => x == position) == null)
                {
                    return;
                }

                if (this.Page.Result.insertPosition.Value == position)
                {
                    return;
                }

                this.Page.Result.insertPosition.Value = position;
                // Besides Result, the insert position is also written to the RaltaVio settings
                // singleton.
                GarmeLin.RaltaVio.RaltaVioSettings.Instance.StandardActions.Insert.Layout = this.Page.Result.insertPosition.Value;
                UpdatePreview();
            }

            public void UpdateDeletePositionChanged(string position)
            {
                if (Page.UpdateDeletePositions.FirstOrDefault(x => x == position) == null)
                {
                    return;
                }

                if (this.Page.Result.updatePosition.Value == position)
                {
                    return;
                }

                this.Page.Result.updatePosition.Value = position;
                // The update position is stored on Result and written as the Delete action's
                // layout in the GarroTix settings.
                GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Delete.Layout = this.Page.Result.updatePosition.Value;
                UpdatePreview();
            }

            public void ExportReportPositionChanged(string position)
            {
                if (Page.ExportReportPositions.FirstOrDefault(x => x == position) == null)
                {
                    return;
                }

                if (this.Page.Result.exportPosition.Value == position)
                {
                    return;
                }

                this.Page.Result.exportPosition.Value = position;
                // The export position is written as the Report action's layout in the GarroTix
                // settings.
                GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Report.Layout = this.Page.Result.exportPosition.Value;
                UpdatePreview();
            }

            /// <summary>
            /// Unlike the other position handlers, this one changes only Result.
            /// </summary>
            public void ActionsInGridPositionChanged(string position)
            {
                if (Page.ActionsInGridPositions.FirstOrDefault(x => x == position) == null)
                {
                    return;
                }

                if (this.Page.Result.actionsInGridPosition.Value == position)
                {
                    return;
                }

                this.Page.Result.actionsInGridPosition.Value = position;
                UpdatePreview();
            }

            public void ActionsInGridVisibilityChanged(string position)
            {
                GridActionsVisibility value;
                // Enum.TryParse with this overload matches enum names case-sensitively and also
                // accepts numeric strings; anything else is ignored.
                if (!Enum.TryParse(position, out value))
                {
                    return;
                }

                if (this.Page.Result.actionsInGridVisibility.Value == value)
                {
                    return;
                }

                this.Page.Result.actionsInGridVisibility.Value = value;
                UpdatePreview();
            }

            public void FiltersLabelPositionChanged(string position)
            {
                Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue value;
                if (!Enum.TryParse(position, out value))
                {
                    return;
                }

                if (this.Page.Result.filterLabelPosition.Value == value)
                {
                    return;
                }

                this.Page.Result.filterLabelPosition.Value = value;
                // Stores the label position on Result and, as its enum name, in the web panel
                // designer settings.
                Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings.Instance.FilterDescriptionLayout = this.Page.Result.filterLabelPosition.Value.ToString();
                UpdatePreview();
            }

            public void DisplayEnabledClicked(bool value)
            {
                if (this.Page.Result.displayActionEnabled.Value == value)
                {
                    return;
                }

                this.Page.Result.displayActionEnabled.Value = value;
                UpdatePreview();
            }

            public void ExportEnabledClicked(bool value)
            {
                if (this.Page.Result.exportEnabled.Value == value)
                {
                    return;
                }

                this.Page.Result.exportEnabled.Value = value;
                UpdatePreview();
            }

            public void ReportEnabledClicked(bool value)
            {
                if (this.Page.Result.reportEnabled.Value == value)
                {
                    return;
                }

                this.Page.Result.reportEnabled.Value = value;
                UpdatePreview();
            }

            public void ColumnSelectionEnabledClicked(bool value)
            {
                if (this.Page.Result.columnSelectionEnabled.Value == value)
                {
                    return;
                }

                this.Page.Result.columnSelectionEnabled.Value = value;
                UpdatePreview();
            }

            public void ShowRowsPerPageClicked(bool value)
            {
                // showRowsPerPage is compared as a plain value, unlike the .Value wrappers used
                // elsewhere.
                if (this.Page.Result.showRowsPerPage == value)
                {
                    return;
                }

                this.Page.Result.showRowsPerPage = value;
                // On a change, the rowsPerPage value from Result, not the toggled flag, is copied
                // into both the designer and the RaltaVio grid settings.
                WebPanelDesignerSettings.Instance.PageDefaultOptions = this.Page.Result.rowsPerPage.Value;
                GarmeLin.RaltaVio.RaltaVioSettings.Instance.Grid.PageDefaultOptions = Page.Result.rowsPerPage.Value;
                UpdatePreview();
            }

            public void ShowPageCountClicked(bool value)
            {
                if (this.Page.Result.showPageCount.Value == value)
                {
                    return;
                }

                this.Page.Result.showPageCount.Value = value;
                UpdatePreview();
            }

            public void ShowRecordCountClicked(bool value)
            {
                if (this.Page.Result.showRecordCount.Value == value)
                {
                    return;
                }

                this.Page.Result.showRecordCount.Value = value;
                UpdatePreview();
            }

            public void ShowGenericFilterClicked(bool value)
            {
                if (this.Page.Result.showGenericFilter.Value == value)
                {
                    return;
                }

                this.Page.Result.showGenericFilter.Value = value;
                UpdatePreview();
            }

            /// <summary>
            /// Accepts only a number from 1 to the count of layout sets that differs from the
            /// current one. For example, with three sets, 0 and 4 are ignored, 2 while 2 is current
            /// does nothing, and 3 calls SetWebLayoutSet.
            /// </summary>
            public void LayoutSetChanged(int currentWorkWithNo)
            {
                if (currentWorkWithNo == this.CurrentWorkWithNo)
                {
                    return;
                }

                if (currentWorkWithNo < 1)
                {
                    return;
                }

                if (currentWorkWithNo > this.Page.Result.Theme.WebLayoutSets.Count)
                {
                    return;
                }

                this.SetWebLayoutSet(currentWorkWithNo);
            }
        }
    }
}
