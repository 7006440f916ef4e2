// The pattern's view of a work with web panel (its parts, as
// GarroTixWebPanelTemplate writes them from the grid object helper, WorkWithObject or SubWorkWithObject): the Start event
// checks the list's security, sets the caption and sets up the items, actions, paging, filters and grid; the Refresh event
// the items, the grid's container and the row actions; then the helper's events, the actions' and the report's events, and
// the actions', grid state and transaction subroutines.
namespace GarmeLin.GarroTix.Templates
{
	public class WorkWithTemplate : GarroTixWebPanelTemplate
	{
		static string StartCode(BaseGridObject grid)
		{
			return Lines(grid.LoadActivityListSDT("start"), string.IsNullOrEmpty(grid.FormCaption) ? "" : "Form.Caption = " + LanviRa.Utils.Helpers.Strings.DelimitText(grid.FormCaption),
				grid.ItemsStartCode(), grid.InitializeActionCode(), grid.GenerateRowsAndPaggingInitialization(), grid.StartEventInitializationCode());
		}

		protected override string Events(WebObject helper)
		{
			var grid = (BaseGridObject)helper;
			string prepareTransaction = grid.PrepareTransactionSub();
			return Event("Start", StartCode(grid))
				+ Event("Refresh", Lines(grid.LoadActivityListSDT("refresh"), grid.ItemsRefreshCode(), grid.RefreshCodeFormSectionVariables(), grid.AdditionalRefreshCode(), grid.TwoPaneRefreshCode(), grid.InitializeRowRelatedActionsToString()))
				+ Lines(grid.GenerateEvents(), grid.standaloneActionEvents(), grid.ActionGroupEvents(), grid.GridActionEvents(), grid.GenerateReportEvent(), grid.GenerateRefreshActionsCode(),
					grid.IGridElement.Actions?.AuxiliarSubroutines(grid.IGridElement.Instance.Model, grid.ShouldGenerateGridWithoutBaseTable()), grid.GenerateGridStatePersistenceSubroutines(),
					string.IsNullOrEmpty(prepareTransaction) ? "" : "Sub 'PrepareTransaction'\r\n" + prepareTransaction + "EndSub");
		}
	}
}
