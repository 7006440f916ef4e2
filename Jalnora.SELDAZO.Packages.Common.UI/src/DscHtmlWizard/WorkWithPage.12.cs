/*
 * Drives the "Work with" step of an HTML wizard that previews grid layout options. The page
 * exposes lists of allowed position values as strings. The nested JavascriptMethods class receives
 * each change from the page's scripts and checks the value against those lists or by parsing it
 * into its enum. It stores accepted values in Page.Result.LayoutItems, in some cases also copies
 * them into a global settings singleton, and then rebuilds the preview HTML. Activation and
 * layout-set switches both go through SetWebLayoutSet, which keeps CurrentWorkWithNo as a 1-based
 * number and Result.SelectedWebLayoutSet in step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;


using Artech.Architecture.UI.Framework.Forms.Base;
using Artech.Architecture.UI.Framework.Forms;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.UIActions;
using Artech.Architecture.UI.Framework.Explorer;
using System.Web;
using Artech.Architecture.Common;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.BuildIn;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.Forms;
using Artech.Architecture.UI.Framework.Properties;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.KBObjectsUtilities;
using LanviRa.Resources;
using CefSharp.WinForms;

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
            get { return WorkWithPageHtml.Html; }
        }

        public override void OnActivate()
        {
            // Runs the master page check and the layout-set selection before the base activation.
            Helpers.CheckMasterPage(Result);
            // GetWebLayoutSetIndex gives a position, and SetWebLayoutSet subtracts 1 again, so the
            // +1 makes the number 1-based. For example, index 0 becomes 1, and that selects
            // GetWebLayoutSet(0).
            JavascriptMethodsClass.SetWebLayoutSet(Result.DscTheme.GetWebLayoutSetIndex(Result.SelectedWebLayoutSet) + 1);
            base.OnActivate();
        }

        /// <summary>
        /// This list, UpdateDeletePositions and ExportReportPositions all come from the same
        /// SettingsActionElement.LayoutValue type. The matching *Changed handlers use them as
        /// whitelists.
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
                // Used as the whitelist in ActionsInGridPositionChanged.
                return EnumUtils.InStringClass(typeof(GarmeLin.GarroTix.SettingsWWGridElement.ActionsLayoutValue));
            }
        }

        public IEnumerable<string> ActionsInGridVisibility
        {
            get
            {
                // ActionsInGridVisibilityChanged does not check against this list. It parses the
                // incoming string back with Enum.TryParse.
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
                // Built with EnumUtils.InEnum rather than InStringClass.
                // FiltersLabelPositionChanged checks incoming values by parsing them into this
                // enum.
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
            /// <summary>
            /// Has no range check of its own. LayoutSetChanged(int) validates the number first,
            /// while OnActivate calls this method directly with the current selection.
            /// </summary>
            public void SetWebLayoutSet(int workWithNo)
            {

                CurrentWorkWithNo = workWithNo;
                // CurrentWorkWithNo is 1-based, so the theme lookup subtracts 1.
                Page.Result.SelectedWebLayoutSet = Page.Result.DscTheme.GetWebLayoutSet(CurrentWorkWithNo - 1);
                // Points the preview at the selected set's grid sample layout for the current
                // model and drops any sample components from the previous set.
                Page.Result.PreviewProvider.ObjectInContentPlaceHolder = Page.Result.SelectedWebLayoutSet.GridSampleLayout.Get(Context.Model);
                Page.Result.PreviewProvider.ClearSampleComponents();
                
                // The wait HTML fills the preview frame until UpdatePreview replaces it with the
                // regenerated preview at its end.
                Page.SetWaitHtml(Page.PreviewFrame);
                UpdatePreview();
            }

            /// <summary>
            /// Every change handler ends here. It refreshes which controls are enabled, syncs the
            /// standard actions in the preview, and then renders the whole preview again.
            /// </summary>
            void UpdatePreview()
            {

                // The export/report position stays editable if export is on for this page, or if
                // report is on by default in the global settings.
                Page.SetEnable("ExportReportPositions", Page.Result.LayoutItems.exportEnabled.Value || GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Report.DefaultMode);
                // Record count can only be chosen when the layout has a record-count textblock and
                // the global grid settings display the page count. Both must hold.
                Page.SetEnable("ShowRecordCount", Page.Result.LayoutObject.HasRecordCountTextblock && GarmeLin.GarroTix.GarroTixSettings.Instance.Grid.WorkWithGrid.DisplayPageCount);
                Page.SetEnable("ShowGenericFilter", Page.Result.LayoutObject.SupportsGenericFilters);
                // Whether each action shows in the preview follows the DefaultMode of the matching
                // global setting. Export is the exception and reads
                // GlobalSettings.ExportStandardAction.
                AddRemoveAction(GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Insert.DefaultMode, "Insert");
                AddRemoveAction(GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Update.DefaultMode, "Update");
                AddRemoveAction(GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Delete.DefaultMode, "Delete");
                AddRemoveAction(GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Display.DefaultMode, "Display");
                AddRemoveAction(GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Report.DefaultMode, "Report");
                AddRemoveAction(GarmeLin.GarroTix.GlobalSettings.ExportStandardAction.DefaultMode, "Export");

                Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
            }

            /// <summary>
            /// Adds the named action to the layout preview when test is true and removes it
            /// otherwise.
            /// </summary>
            void AddRemoveAction(bool test, string actionName)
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
            /// Maps the description to a 1-based number and delegates to the int overload. That
            /// overload rejects any result below 1 or above the number of layout sets.
            /// </summary>
            public void LayoutSetChanged(string layoutDescription)
            {
                LayoutSetChanged(Page.Result.DscTheme.GetWebLayoutSetIndex(layoutDescription) + 1);

            }

            /// <summary>
            /// Like the other handlers, this writes and re-renders only when the value actually
            /// changes, so repeated events with the same value cost nothing.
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
                // String's default is null, so FirstOrDefault returns null when the position is
                // not in the allowed list, and the call is ignored. A null position also ends
                // here.
                if (Page.InsertActionPositions.FirstOrDefault(x => x == position) == null)
                {
                    return;
                }
                if (Page.Result.LayoutItems.insertPosition.Value != position)
                {
                    Page.Result.LayoutItems.insertPosition.Value = position;
                    // Besides the page result, the insert position is copied into the
                    // RaltaVioSettings singleton.
                    GarmeLin.RaltaVio.RaltaVioSettings.Instance.StandardActions.Insert.Layout = Page.Result.LayoutItems.insertPosition.Value;
                    UpdatePreview();
                }
            }

            public void UpdateDeletePositionChanged(string position)
            {
                if (Page.UpdateDeletePositions.FirstOrDefault(x => x == position) == null)
                {
                    return;
                }
                if (Page.Result.LayoutItems.updatePosition.Value != position)
                {
                    Page.Result.LayoutItems.updatePosition.Value = position;
                    // The shared update/delete position is copied into the Delete action's Layout
                    // in the GarroTix settings.
                    GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Delete.Layout = Page.Result.LayoutItems.updatePosition.Value;
                    UpdatePreview();
                }
            }

            public void ExportReportPositionChanged(string position)
            {
                if (Page.ExportReportPositions.FirstOrDefault(x => x == position) == null)
                {
                    return;
                }
                if (Page.Result.LayoutItems.exportPosition.Value != position)
                {
                    Page.Result.LayoutItems.exportPosition.Value = position;
                    // The export/report position is copied into the Report action's Layout in the
                    // GarroTix settings.
                    GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Report.Layout = Page.Result.LayoutItems.exportPosition.Value;
                    UpdatePreview();
                }
            }

            public void ActionsInGridPositionChanged(string position)
            {
                if (Page.ActionsInGridPositions.FirstOrDefault(x => x == position) == null)
                {
                    return;
                }
                if (Page.Result.LayoutItems.actionsInGridPosition.Value != position)
                {
                    Page.Result.LayoutItems.actionsInGridPosition.Value = position;
                    // The grid actions position is copied into the SubWorkWithGrid settings'
                    // ActionsLayout.
                    GarmeLin.GarroTix.GarroTixSettings.Instance.Grid.SubWorkWithGrid.ActionsLayout = Page.Result.LayoutItems.actionsInGridPosition.Value;
                    UpdatePreview();
                }
            }

            public void ActionsInGridVisibilityChanged(string position)
            {
                GridActionsVisibility value;
                // Enum.TryParse<T> without an ignoreCase argument matches names case-sensitively.
                // It also accepts numeric strings, so it is not the same check as comparing with
                // ActionsInGridVisibility.
                if (!Enum.TryParse<GridActionsVisibility>(position, out value))
                {
                    return;
                }
                if (Page.Result.LayoutItems.actionsInGridVisibility.Value != value)
                {
                    Page.Result.LayoutItems.actionsInGridVisibility.Value = value;
                    UpdatePreview();

                }
            }

            public void OverflowMenuPositionChanged(string position)
            {
                Jalnora.SELDAZO.Common.Entities.OverflowMenuPositionEnum value;
                // Same parse-then-compare pattern as above, for the overflow menu position.
                if (!Enum.TryParse<Jalnora.SELDAZO.Common.Entities.OverflowMenuPositionEnum>(position, out value))
                {
                    return;
                }
                if (Page.Result.LayoutItems.overflowPosition.Value != value)
                {
                    Page.Result.LayoutItems.overflowPosition.Value = value;
                    UpdatePreview();

                }
            }

            public void FiltersLabelPositionChanged(string position)
            {
                Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue value;
                if (!Enum.TryParse<Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue>(position, out value))
                {
                    return;
                }
                if (Page.Result.LayoutItems.filterLabelPosition.Value != value)
                {
                    Page.Result.LayoutItems.filterLabelPosition.Value = value;
                    // The enum is stored in WebPanelDesignerSettings as its name string.
                    WebPanelDesignerSettings.Instance.FilterDescriptionLayout = Page.Result.LayoutItems.filterLabelPosition.Value.ToString();
                    UpdatePreview();

                }
            }

            /// <summary>
            /// This flag and the other enabled flags below only update LayoutItems and re-render.
            /// The actions shown in the preview still follow the global DefaultMode values in
            /// UpdatePreview.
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
            /// Compares against the plain Result.showRowsPerPage field rather than a LayoutItems
            /// entry. On a change, it pushes the current rowsPerPage value to both
            /// WebPanelDesignerSettings and RaltaVioSettings.
            /// </summary>
            public void ShowRowsPerPageClicked(bool value)
            {
                if (Page.Result.showRowsPerPage != value)
                {
                    Page.Result.showRowsPerPage = value;
                    WebPanelDesignerSettings.Instance.PageDefaultOptions = Page.Result.LayoutItems.rowsPerPage.Value;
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
            /// Namespace name this method set reports through WebPage.IJavascriptMethods.
            /// </summary>
            public string JsNamespace { get { return "ww"; } }
            /// <summary>
            /// Parent is a typed view of Page. Setting it requires a WorkWithPage, or the cast
            /// throws InvalidCastException.
            /// </summary>
            public WebPage Parent {get { return (WebPage)Page; } set {Page = (WorkWithPage) value;}}

            /// <summary>
            /// Accepts only a 1-based number from 1 to ActualWebLayoutSets.Count that differs from
            /// the current one. For example, with 3 sets and current 1, the value 2 selects
            /// GetWebLayoutSet(1), while 0, 4 or 1 return without doing anything.
            /// </summary>
            public void LayoutSetChanged(int currentWorkWithNo)
            {
                if (currentWorkWithNo == CurrentWorkWithNo) return;
                if (currentWorkWithNo > Page.Result.DscTheme.ActualWebLayoutSets.Count) return;
				if (currentWorkWithNo < 1) return;

                SetWebLayoutSet(currentWorkWithNo);
            }
        }

    }
}
