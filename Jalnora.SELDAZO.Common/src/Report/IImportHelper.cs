/*
 * Adds the names of the import procedure, preview procedure and preview web panel on top of
 * IBaseReportHelper.
 */
namespace Jalnora.SELDAZO.Common.Report
{
	public interface IImportHelper : IBaseReportHelper
	{
        string ImportProcedureName { get; }
		string ImportPreviewProcedureName { get; }
		string ImportPreviewWebPanelName { get; }
	}
}
