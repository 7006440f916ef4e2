namespace Jalnora.SELDAZO.Common.Report
{
	/// <summary>
	/// The kind of report-style object to generate.
	/// </summary>
	public enum ReportTypes
	{
		Report,
		Export,
		ExportToCsv,
		ImportFromCsv,
		// Added for part 006 (Jalnora.SELDAZO.WebPanelBuilderGen), whose code uses these values.
		Excel,
		SpreadSheet,
		XLS
	}
}
