/*
 * Drives the "Work with" step of a wizard, where the user chooses a web layout set and toggles
 * grid and action options. Each change is written to the wizard's shared Result and re-rendered in
 * a preview frame. OnActivate selects the current layout set through the nested JavascriptMethods
 * object, whose public methods are callbacks exposed under the "ww" script namespace. Each
 * callback ignores unchanged or unknown values, stores the new one in Result.LayoutItems, in some
 * cases also copies it into a global settings singleton, and then calls UpdatePreview. Layout sets
 * are addressed by a 1-based number held in CurrentWorkWithNo, while the theme uses 0-based
 * indices.
 */
using System.Collections.Generic;
using LanviRa.Utils.UI.Controls;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    using LanviRa.Utils;
    using GarmeLin.GarroTix;
    using GarmeLin.RaltaVio;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using Jalnora.SELDAZO.Common.Resolvers;
    using System.Linq;
    using Jalnora.SELDAZO.Common.Entities;

    public partial class WorkWithPage : Page
    {
        public override string Description => "Work with";
        public override string Html  => WorkWithPageHtml.Html;

        public override void OnActivate()
        {
            Helpers.CheckMasterPage(Result);

            // The theme index is 0-based and the callbacks use 1-based numbers, hence the + 1.
            // Calling SetWebLayoutSet directly, rather than LayoutSetChanged, skips the
            // same-number check, so the preview is rebuilt on every activation.
            this.JavascriptMethodsClass.SetWebLayoutSet(this.Result.DscTheme.GetWebLayoutSetIndex(this.Result.SelectedWebLayoutSet) + 1);

            base.OnActivate();
        }

        private partial class JavascriptMethods : WebPage.IJavascriptMethods
        {
            public string JsNamespace => "ww";

            /// <summary>
            /// Write-only; the cast throws InvalidCastException if the page passed in is not a
            /// WorkWithPage.
            /// </summary>
            public WebPage Parent { set => this.Page = (WorkWithPage)value; }

       
            /// <summary>
            /// Takes a 1-based number: with workWithNo 2, the theme's set at index 1 becomes
            /// SelectedWebLayoutSet. There is no range check here; LayoutSetChanged(int) does that
            /// before calling in.
            /// </summary>
            public void SetWebLayoutSet(int workWithNo)
            {
                this.CurrentWorkWithNo = workWithNo;
                this.Page.Result.SelectedWebLayoutSet = this.Page.Result.DscTheme.GetWebLayoutSet(this.CurrentWorkWithNo - 1);
                // The new set's grid sample layout becomes the object shown in the preview's
                // content placeholder, and sample components left from the previous set are
                // cleared before rendering.
                this.Page.Result.PreviewProvider.ObjectInContentPlaceHolder = this.Page.Result.SelectedWebLayoutSet.GridSampleLayout.Get(Context.Model);
                this.Page.Result.PreviewProvider.ClearSampleComponents();
                // Shows wait markup in the preview frame until UpdatePreview replaces it with the
                // rendered preview at its end.
                this.Page.SetWaitHtml(this.Page.PreviewFrame);
                this.UpdatePreview();
            }

            /// <summary>
            /// Enables dependent controls, syncs the standard actions in the preview with their
            /// settings' default modes, then renders. Every callback that changes a value ends
            /// here.
            /// </summary>
            private void UpdatePreview()
            {
                // The export/report position control is enabled when export is enabled or the
                // report action is on by default. The record count control needs both the layout's
                // count textblock and the grid's page-count setting.
                this.Page.SetEnable("ExportReportPositions", this.Page.Result.LayoutItems.exportEnabled.Value || GarroTixSettings.Instance.StandardActions.Report.DefaultMode);
                this.Page.SetEnable("ShowRecordCount", this.Page.Result.LayoutObject.HasRecordCountTextblock && GarroTixSettings.Instance.Grid.WorkWithGrid.DisplayPageCount);
                this.Page.SetEnable("ShowGenericFilter", this.Page.Result.LayoutObject.SupportsGenericFilters);
                this.AddRemoveAction(GarroTixSettings.Instance.StandardActions.Insert.DefaultMode, "Insert");
                this.AddRemoveAction(GarroTixSettings.Instance.StandardActions.Update.DefaultMode, "Update");
                this.AddRemoveAction(GarroTixSettings.Instance.StandardActions.Delete.DefaultMode, "Delete");
                this.AddRemoveAction(GarroTixSettings.Instance.StandardActions.Display.DefaultMode, "Display");
                this.AddRemoveAction(GarroTixSettings.Instance.StandardActions.Report.DefaultMode, "Report");
                // Export reads its default mode from GlobalSettings rather than from
                // StandardActions.
                this.AddRemoveAction(GarmeLin.GarroTix.GlobalSettings.ExportStandardAction.DefaultMode, "Export");
                // Rendering comes last, so the HTML reflects the actions added or removed above.
                this.Page.SetHtml(Helpers.GetPreviewHtml(this.Page.Result), this.Page.PreviewFrame);
            }

            /// <summary>
            /// Adds actionName to the preview when test is true and removes it otherwise.
            /// </summary>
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
            /// Maps a layout description to its 1-based number. If the lookup yields -1 for an
            /// unknown description, the number becomes 0 and the int overload ignores it.
            /// </summary>
            public void LayoutSetChanged(string layoutDescription)
            {
                this.LayoutSetChanged(this.Page.Result.DscTheme.GetWebLayoutSetIndex(layoutDescription) + 1);
            }

            public void ShowPanelTitleChanged(bool value)
            {
                // The handlers share one pattern: nothing happens when the value is unchanged, so
                // repeated events do not re-render the preview.
                if (this.Page.Result.LayoutItems.showPanelTitle.Value != value)
                {
                    this.Page.Result.LayoutItems.showPanelTitle.Value = value;
                    this.UpdatePreview();
                }
            }

            public void InsertPositionChanged(string position)
            {
          
                // Rejects any position not in InsertActionPositions; for strings, FirstOrDefault
                // returns null when nothing matches.
                if (this.Page.InsertActionPositions.FirstOrDefault(x => x == position) == null) return;

                if (position != this.Page.Result.LayoutItems.insertPosition.Value)
                {
                    this.Page.Result.LayoutItems.insertPosition.Value = position;

                    // The chosen position is also written to the global RaltaVio settings for the
                    // insert action.
                    RaltaVioSettings.Instance.StandardActions.Insert.Layout = this.Page.Result.LayoutItems.insertPosition.Value;

                    this.UpdatePreview();
                }
        
            }
            public void UpdateDeletePositionChanged(string position)
            {
                // Validated against UpdateDeletePositions, which lists the same values as the
                // insert and export/report lists.
                if (this.Page.UpdateDeletePositions.FirstOrDefault(x => x == position) == null) return;

                if (position != this.Page.Result.LayoutItems.updatePosition.Value)
                {
                    this.Page.Result.LayoutItems.updatePosition.Value = position;

                    // The update/delete choice is stored in updatePosition and written to the
                    // Delete action's layout setting.
                    GarroTixSettings.Instance.StandardActions.Delete.Layout = this.Page.Result.LayoutItems.updatePosition.Value;

                    this.UpdatePreview();
                }
            }

            public void ExportReportPositionChanged(string position)
            {
                if (this.Page.ExportReportPositions.FirstOrDefault(x => x == position) == null) return;

                if (position != this.Page.Result.LayoutItems.exportPosition.Value)
                {
                    this.Page.Result.LayoutItems.exportPosition.Value = position;

                    // The export/report position goes to the Report action's layout setting.
                    GarroTixSettings.Instance.StandardActions.Report.Layout = this.Page.Result.LayoutItems.exportPosition.Value;

                    this.UpdatePreview();
                }
            }

            public void ActionsInGridPositionChanged(string position)
            {
                if (this.Page.ActionsInGridPositions.FirstOrDefault(x => x == position) == null) return;

                if (position != this.Page.Result.LayoutItems.actionsInGridPosition.Value)
                {
                    this.Page.Result.LayoutItems.actionsInGridPosition.Value = position;

                    // Written to the SubWorkWithGrid ActionsLayout setting.
                    GarroTixSettings.Instance.Grid.SubWorkWithGrid.ActionsLayout = this.Page.Result.LayoutItems.actionsInGridPosition.Value;

                    this.UpdatePreview();
                }
       
            }

            public void ActionsInGridVisibilityChanged(string position)
            {
                GridActionsVisibility grdValue;
                // Enum.TryParse matches member names case-sensitively, and a string it cannot
                // parse leaves the setting untouched. This handler and OverflowMenuPositionChanged
                // store the value only in LayoutItems, with no global setting.
                if (!System.Enum.TryParse(position, out grdValue))
                    return;
            
                if (this.Page.Result.LayoutItems.actionsInGridVisibility.Value != grdValue)
                {
                    this.Page.Result.LayoutItems.actionsInGridVisibility.Value = grdValue;

                    this.UpdatePreview();
                }
            }

            public void OverflowMenuPositionChanged(string position)
            {
                OverflowMenuPositionEnum ovmValue;
                if (!System.Enum.TryParse(position, out ovmValue))
                    return;

                if (this.Page.Result.LayoutItems.overflowPosition.Value != ovmValue)
                {
                    this.Page.Result.LayoutItems.overflowPosition.Value = ovmValue;

                    this.UpdatePreview();
                }
            }

            public void FiltersLabelPositionChanged(string position)
            {
                DescriptionLayoutValue ddlValue;
                if (!System.Enum.TryParse(position, out ddlValue))
                    return;

                if (this.Page.Result.LayoutItems.filterLabelPosition.Value != ddlValue)
                {
                    this.Page.Result.LayoutItems.filterLabelPosition.Value = ddlValue;

                    // The designer setting keeps the enum member's name as a string.
                    WebPanelDesignerSettings.Instance.FilterDescriptionLayout = this.Page.Result.LayoutItems.filterLabelPosition.Value.ToString();

                    this.UpdatePreview();
                }
            }

            public void DisplayEnabledClicked(bool value)
            {
                if (this.Page.Result.LayoutItems.displayActionEnabled.Value != value)
                {
                    this.Page.Result.LayoutItems.displayActionEnabled.Value = value;
                    this.UpdatePreview();
                }
            }

            /// <summary>
            /// exportEnabled also feeds UpdatePreview's enable rule for the ExportReportPositions
            /// control.
            /// </summary>
            public void ExportEnabledClicked(bool value)
            {
                if (this.Page.Result.LayoutItems.exportEnabled.Value != value)
                {
                    this.Page.Result.LayoutItems.exportEnabled.Value = value;
                    this.UpdatePreview();
                }
            }

            public void ReportEnabledClicked(bool value)
            {
                if (this.Page.Result.LayoutItems.reportEnabled.Value != value)
                {
                    this.Page.Result.LayoutItems.reportEnabled.Value = value;
                    this.UpdatePreview();
                }
            }
            
            public void ColumnSelectionEnabledClicked(bool value)
            {
                if (this.Page.Result.LayoutItems.columnSelectionEnabled.Value != value)
                {
                    this.Page.Result.LayoutItems.columnSelectionEnabled.Value = value;
                    this.UpdatePreview();
                }
            }

            public void ShowRowsPerPageClicked(bool value)
            {
                // Compares and stores Result.showRowsPerPage itself, then copies the current
                // rowsPerPage value into both the web panel designer's and the RaltaVio grid's
                // page options.
                if (this.Page.Result.showRowsPerPage != value)
                {
                    this.Page.Result.showRowsPerPage = value;

                    Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings.Instance.PageDefaultOptions = this.Page.Result.LayoutItems.rowsPerPage.Value;

                    Patterns.RaltaVio.RaltaVioSettings.Instance.Grid.PageDefaultOptions = this.Page.Result.LayoutItems.rowsPerPage.Value;

                    this.UpdatePreview();
                }
            }

            public void ShowPageCountClicked(bool value)
            {
                if (this.Page.Result.LayoutItems.showPageCount.Value != value)
                {
                    this.Page.Result.LayoutItems.showPageCount.Value = value;
                    this.UpdatePreview();
                }
            }

            public void ShowRecordCountClicked(bool value)
            {
                // Stores the value whether or not UpdatePreview then enables the ShowRecordCount
                // control.
                if (this.Page.Result.LayoutItems.showRecordCount.Value != value)
                {
                    this.Page.Result.LayoutItems.showRecordCount.Value = value;
                    this.UpdatePreview();
                }
            }

            public void ShowGenericFilterClicked(bool value)
            {
                if (this.Page.Result.LayoutItems.showGenericFilter.Value != value)
                {
                    this.Page.Result.LayoutItems.showGenericFilter.Value = value;
                    this.UpdatePreview();
                }
            }
      
            /// <summary>
            /// Accepts 1 up to ActualWebLayoutSets.Count; with three sets, 0 and 4 are ignored and
            /// 3 selects index 2. A number equal to the current one is also ignored.
            /// </summary>
            public void LayoutSetChanged(int currentWorkWithNo)
            {
                if (currentWorkWithNo == this.CurrentWorkWithNo) return;
                if (currentWorkWithNo < 1) return;

                if (currentWorkWithNo <= this.Page.Result.DscTheme.ActualWebLayoutSets.Count)
                {
                    this.SetWebLayoutSet(currentWorkWithNo);
                }
            }
        }
        /// <summary>
        /// The allowed values checked by the position callbacks. The insert, update/delete and
        /// export/report lists share one source type. Each property calls EnumUtils again on every
        /// access.
        /// </summary>
        public IEnumerable<string> InsertActionPositions => EnumUtils.InStringClass(typeof(GarmeLin.GarroTix.SettingsActionElement.LayoutValue));
        public IEnumerable<string> UpdateDeletePositions => EnumUtils.InStringClass(typeof(GarmeLin.GarroTix.SettingsActionElement.LayoutValue));
        public IEnumerable<string> ActionsInGridPositions => EnumUtils.InStringClass(typeof(GarmeLin.GarroTix.SettingsWWGridElement.ActionsLayoutValue));
        /// <summary>
        /// The visibility, filter-label and overflow lists are not consulted by their callbacks,
        /// which parse with Enum.TryParse instead.
        /// </summary>
        public IEnumerable<string> ActionsInGridVisibility => System.Enum.GetNames(typeof(GridActionsVisibility));
        public IEnumerable<string> ExportReportPositions => EnumUtils.InStringClass(typeof(GarmeLin.GarroTix.SettingsActionElement.LayoutValue));
        public IEnumerable<string> FilterLabelsPositions => EnumUtils.InEnum(typeof(DescriptionLayoutValue));
        public IEnumerable<string> OverflowMenuPositions => EnumUtils.InEnum(typeof(OverflowMenuPositionEnum));
    }
}
