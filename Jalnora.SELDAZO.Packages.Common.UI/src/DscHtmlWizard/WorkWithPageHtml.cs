// The work with page's template (WorkWithPage renders it): the layout set, the positions of the actions, the labels and
// the overflow menu, and the actions and grid options offered.
namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    using System.Linq;

    public class WorkWithPageHtml : DscPageHtmlBase
    {
        public WorkWithPage Page { get; }

        public WorkWithPageHtml(WorkWithPage workWithPage)
        {
            Page = workWithPage;
        }

        public string Html
        {
            get
            {
                GenerationEnvironment = null;
                return TransformText();
            }
        }

        public virtual string TransformText()
        {
            var items = Page.Result.LayoutItems;
            WriteStart(Page, string.Empty);
            WriteSelect(Page, "LayoutSet", "Layout", Page.Result.DscTheme.ActualWebLayoutSets.Select(x => x.Description), Page.Result.SelectedWebLayoutSet?.Description, "layoutSetChanged");
            WriteCheck(Page, "ShowPanelTitle", "Show the panel title", items.showPanelTitle.Value, "showPanelTitleChanged");
            WriteSelect(Page, "InsertActionPositions", "Insert", Page.InsertActionPositions, items.insertPosition.Value, "insertPositionChanged");
            WriteSelect(Page, "UpdateDeletePositions", "Update and delete", Page.UpdateDeletePositions, items.updatePosition.Value, "updateDeletePositionChanged");
            WriteSelect(Page, "ExportReportPositions", "Export and report", Page.ExportReportPositions, items.exportPosition.Value, "exportReportPositionChanged");
            WriteSelect(Page, "ActionsInGridPositions", "Actions in the grid", Page.ActionsInGridPositions, items.actionsInGridPosition.Value, "actionsInGridPositionChanged");
            WriteSelect(Page, "ActionsInGridVisibility", "Visibility of the actions in the grid", Page.ActionsInGridVisibility, items.actionsInGridVisibility.Value.ToString(), "actionsInGridVisibilityChanged");
            WriteSelect(Page, "FilterLabelsPositions", "Filter labels", Page.FilterLabelsPositions, items.filterLabelPosition.Value.ToString(), "filtersLabelPositionChanged");
            WriteSelect(Page, "OverflowMenuPositions", "Overflow menu", Page.OverflowMenuPositions, items.overflowPosition.Value.ToString(), "overflowMenuPositionChanged");
            WriteCheck(Page, "DisplayEnabled", "Display action", items.displayActionEnabled.Value, "displayEnabledClicked");
            WriteCheck(Page, "ExportEnabled", "Export action", items.exportEnabled.Value, "exportEnabledClicked");
            WriteCheck(Page, "ReportEnabled", "Report action", items.reportEnabled.Value, "reportEnabledClicked");
            WriteCheck(Page, "ColumnSelectionEnabled", "Column selection", items.columnSelectionEnabled.Value, "columnSelectionEnabledClicked");
            WriteCheck(Page, "ShowRowsPerPage", "Rows per page", Page.Result.ShowRowsPerPage, "showRowsPerPageClicked");
            WriteCheck(Page, "ShowPageCount", "Page count", items.showPageCount.Value, "showPageCountClicked");
            WriteCheck(Page, "ShowRecordCount", "Record count", items.showRecordCount.Value, "showRecordCountClicked");
            WriteCheck(Page, "ShowGenericFilter", "Generic filter", items.showGenericFilter.Value, "showGenericFilterClicked");
            WriteEnd();
            return GenerationEnvironment.ToString();
        }
    }
}
