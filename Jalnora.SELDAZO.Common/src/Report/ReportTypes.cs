/*
 * Seven report and export kinds, from Report at 0 through XLS at 6.
 */
namespace Jalnora.SELDAZO.Common.Report
{
	public enum ReportTypes
	{
		Report,
		Export,
		ExportToCsv,
		ImportFromCsv,
		Excel,
		SpreadSheet,
		XLS
	}
}
