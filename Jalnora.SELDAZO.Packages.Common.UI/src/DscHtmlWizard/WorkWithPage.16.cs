/*
 * The Work With page of the wizard: it lists the allowed choices for the page's settings, picks a
 * web layout set when the page is activated, and renders a live preview of the result. Browser
 * script calls the nested JavascriptMethods handlers, which check each incoming value, store it on
 * Result.LayoutItems, and sometimes copy it into a global settings singleton. After any real
 * change, UpdatePreview sets which controls are enabled and which standard actions show, then
 * rewrites the preview frame. The layout set is tracked by a 1-based number that is converted to
 * and from the theme's zero-based index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Jalnora.Architecture.UI.Framework;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using Jalnora.Genexus.Common.Objects;
using LanviRa.ObjectDesigner.UI.WizardPages.DscHtmlWizard;
using Jalnora.Common.Helpers;
using LanviRa.Utils.UI.Controls;
using Jalnora.Packages.Patterns;
using GarmeLin.RaltaVio;
using GarmeLin.GarroTix;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Architecture.BL.Framework.Search;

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
            // The page markup comes from the WorkWithPageHtml object rather than being built here.
            get { return this.WorkWithPageHtml.Html; }
        }

        public override void OnActivate()
        {
            Helpers.CheckMasterPage(Result); // checks master page configuration
            // The zero-based index of the selected layout set is turned into the 1-based number
            // that SetWebLayoutSet expects, so index 0 becomes 1. This runs before
            // base.OnActivate, so the preview is already set up when activation finishes.
            JavascriptMethodsClass.SetWebLayoutSet(Result.DscTheme.GetWebLayoutSetIndex(Result.SelectedWebLayoutSet) + 1);
            base.OnActivate();
        }

        /// <summary>
        /// The position lists below serve two purposes: they supply the choices for the page, and
        /// the handlers use them to reject any value not in the list. Insert, update/delete and
        /// export/report all draw from the same layout enum.
        /// </summary>
        public IEnumerable<string> InsertActionPositions
        {
            get { return EnumUtils.InStringClass(typeof(GarmeLin.GarroTix.SettingsActionElement.LayoutValue)); }
        }

        public IEnumerable<string> UpdateDeletePositions
        {
            get { return EnumUtils.InStringClass(typeof(GarmeLin.GarroTix.SettingsActionElement.LayoutValue)); }
        }

        public IEnumerable<string> ActionsInGridPositions
        {
            get { return EnumUtils.InStringClass(typeof(GarmeLin.GarroTix.SettingsWWGridElement.ActionsLayoutValue)); }
        }

        public IEnumerable<string> ActionsInGridVisibility
        {
            // Enum.GetNames gives the exact names that ActionsInGridVisibilityChanged later parses
            // back with Enum.TryParse.
            get { return Enum.GetNames(typeof(GridActionsVisibility)); }
        }

        public IEnumerable<string> ExportReportPositions
        {
            get { return EnumUtils.InStringClass(typeof(GarmeLin.GarroTix.SettingsActionElement.LayoutValue)); }
        }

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

        private partial class JavascriptMethods : WebPage.IJavascriptMethods
        {
            #region IJavascriptMethods Members

            public string JsNamespace
            {
                // Script on the page reaches these handlers under this namespace.
                get { return "ww"; }
            }

            public WebPage Parent
            {
                // Every handler reads Page, so this setter has to run before any script call
                // arrives.
                set { Page = (WorkWithPage)value; }
            }

            /// <summary>
            /// workWithNo is 1-based: a value of 3 stores 3 and loads GetWebLayoutSet(2). The new
            /// set's grid sample layout becomes the panel inside the preview's content placeholder.
            /// Sample components left from the previous set are cleared before the preview is
            /// rebuilt.
            /// </summary>
            public void SetWebLayoutSet(int workWithNo)
            {
                CurrentWorkWithNo = workWithNo;
                Page.Result.SelectedWebLayoutSet = Page.Result.DscTheme.GetWebLayoutSet(CurrentWorkWithNo - 1);
                Page.Result.PreviewProvider.ObjectInContentPlaceHolder = (WebPanel)Page.Result.SelectedWebLayoutSet.GridSampleLayout.Get(Context.Model);
                Page.Result.PreviewProvider.ClearSampleComponents();
                // The wait markup goes into the preview frame first and stays there until
                // UpdatePreview writes the finished HTML.
                Page.SetWaitHtml(Page.PreviewFrame);
                UpdatePreview();
            }

            /// <summary>
            /// The whole preview is rebuilt from the current Result and settings on every call. It
            /// is called after any stored value changes.
            /// </summary>
            private void UpdatePreview()
            {
                // Export/report positions can be chosen when export is enabled on this page or
                // when the global report action is on by default. Record count needs both a
                // record-count textblock in the layout object and page count display turned on in
                // the grid settings.
                Page.SetEnable("ExportReportPositions", Page.Result.LayoutItems.exportEnabled.Value || GarroTixSettings.Instance.StandardActions.Report.DefaultMode);
                Page.SetEnable("ShowRecordCount", Page.Result.LayoutObject.HasRecordCountTextblock && GarroTixSettings.Instance.Grid.WorkWithGrid.DisplayPageCount);
                Page.SetEnable("ShowGenericFilter", Page.Result.LayoutObject.SupportsGenericFilters);

                // Which actions appear is decided by each action's global DefaultMode, not by the
                // enabled flags stored in LayoutItems.
                AddRemoveAction(GarroTixSettings.Instance.StandardActions.Insert.DefaultMode, "Insert");
                AddRemoveAction(GarroTixSettings.Instance.StandardActions.Update.DefaultMode, "Update");
                AddRemoveAction(GarroTixSettings.Instance.StandardActions.Delete.DefaultMode, "Delete");
                AddRemoveAction(GarroTixSettings.Instance.StandardActions.Display.DefaultMode, "Display");
                AddRemoveAction(GarroTixSettings.Instance.StandardActions.Report.DefaultMode, "Report");
                AddRemoveAction(GlobalSettings.ExportStandardAction.DefaultMode, "Export");

                // The HTML is rendered only after the enabled states and actions are set, so it
                // reflects them.
                Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
            }

            /// <summary>
            /// A true test adds the named action to the layout preview and a false test removes it.
            /// </summary>
            private void AddRemoveAction(bool test, string actionName)
            {
                if (test)
                    Page.Result.LayoutPreviewProvider.AddAction(actionName);
                else
                    Page.Result.LayoutPreviewProvider.RemoveAction(actionName);
            }

            public void LayoutSetChanged(string layoutDescription)
            {
                // The description is mapped to a 1-based number. An index of -1 would give 0, and
                // the range check in LayoutSetChanged(int) rejects 0.
                LayoutSetChanged(Page.Result.DscTheme.GetWebLayoutSetIndex(layoutDescription) + 1);
            }
            /// <summary>
            /// Like the handlers below it, this writes only when the value differs, so a repeated
            /// event does not trigger another preview render.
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
                // A value missing from the allowed list gives null from FirstOrDefault, and the
                // handler returns without changing anything.
                if (Page.InsertActionPositions.FirstOrDefault(x => x == position) == null)
                    return;
                if (Page.Result.LayoutItems.insertPosition.Value != position)
                {
                    Page.Result.LayoutItems.insertPosition.Value = position;
                    // The chosen insert position is also stored in the RaltaVio settings
                    // singleton, so it applies beyond this page.
                    RaltaVioSettings.Instance.StandardActions.Insert.Layout = Page.Result.LayoutItems.insertPosition.Value;
                    UpdatePreview();
                }
            }
            public void UpdateDeletePositionChanged(string position)
            {
                if (Page.UpdateDeletePositions.FirstOrDefault(x => x == position) == null)
                    return;
                if (Page.Result.LayoutItems.updatePosition.Value != position)
                {
                    Page.Result.LayoutItems.updatePosition.Value = position;
                    // The stored update position is copied into the Delete action's layout in the
                    // global settings.
                    GarroTixSettings.Instance.StandardActions.Delete.Layout = Page.Result.LayoutItems.updatePosition.Value;
                    UpdatePreview();
                }
            }
            public void ExportReportPositionChanged(string position)
            {
                if (Page.ExportReportPositions.FirstOrDefault(x => x == position) == null)
                    return;
                if (Page.Result.LayoutItems.exportPosition.Value != position)
                {
                    Page.Result.LayoutItems.exportPosition.Value = position;
                    GarroTixSettings.Instance.StandardActions.Report.Layout = Page.Result.LayoutItems.exportPosition.Value;
                    UpdatePreview();
                }
            }
            public void ActionsInGridPositionChanged(string position)
            {              
                if (Page.ActionsInGridPositions.FirstOrDefault(x => x == position) == null)
                    return;
                if (Page.Result.LayoutItems.actionsInGridPosition.Value != position)
                {
                    Page.Result.LayoutItems.actionsInGridPosition.Value = position;
                    // The grid actions position is copied into the SubWorkWithGrid settings.
                    GarroTixSettings.Instance.Grid.SubWorkWithGrid.ActionsLayout = Page.Result.LayoutItems.actionsInGridPosition.Value;
                    UpdatePreview();
                }
            }
            public void ActionsInGridVisibilityChanged(string position)
            {
                GridActionsVisibility gridActionVisibility;
                // Text that does not parse to a GridActionsVisibility value is ignored and nothing
                // changes.
                if (!Enum.TryParse(position, out gridActionVisibility))
                    return;
                if (Page.Result.LayoutItems.actionsInGridVisibility.Value != gridActionVisibility)
                {
                    Page.Result.LayoutItems.actionsInGridVisibility.Value = gridActionVisibility;
                    UpdatePreview();
                }
            }
            public void OverflowMenuPositionChanged(string position)
            {
                Jalnora.SELDAZO.Common.Entities.OverflowMenuPositionEnum overflowMenuPosition;
                if (!Enum.TryParse(position, out overflowMenuPosition))
                    return;
                if (Page.Result.LayoutItems.overflowPosition.Value != overflowMenuPosition)
                {
                    Page.Result.LayoutItems.overflowPosition.Value = overflowMenuPosition;
                    UpdatePreview();
                }
            }
            public void FiltersLabelPositionChanged(string position)
            {
                Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue descriptionLayout;
                if (!Enum.TryParse(position, out descriptionLayout))
                    return;
                if (Page.Result.LayoutItems.filterLabelPosition.Value != descriptionLayout)
                {
                    Page.Result.LayoutItems.filterLabelPosition.Value = descriptionLayout;
                    // The enum is stored in the designer settings by its name, as a string.
                    WebPanelDesignerSettings.Instance.FilterDescriptionLayout = Page.Result.LayoutItems.filterLabelPosition.Value.ToString();
                    UpdatePreview();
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
                // The comparison and the write use Result.showRowsPerPage. The two settings
                // singletons are then given the current rowsPerPage value from LayoutItems.
                if (Page.Result.showRowsPerPage != value)
                {
                    Page.Result.showRowsPerPage = value;
                    WebPanelDesignerSettings.Instance.PageDefaultOptions = Page.Result.LayoutItems.rowsPerPage.Value;
                    RaltaVioSettings.Instance.Grid.PageDefaultOptions = Page.Result.LayoutItems.rowsPerPage.Value;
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
                // The number must lie between 1 and the count of actual web layout sets, and must
                // differ from the current one. With 4 sets, 0, 5 and the current number do
                // nothing.
                if (currentWorkWithNo >= 1 && currentWorkWithNo <= Page.Result.DscTheme.ActualWebLayoutSets.Count && currentWorkWithNo != CurrentWorkWithNo)
                    SetWebLayoutSet(currentWorkWithNo);
            }

            #endregion
        }


    }



}
