/*
 * Declares the read-only settings of an export action: the procedure that builds the layout, Excel
 * template, start cell and file type, HTTP response options, and the button's images, text and
 * classes.
 */
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Common.Entities
{
	public interface IExportStandardAction
	{
		bool IncludeInHttpResponse { get; }
		Procedure ExportLayout { get; }
		bool MainProgram { get; }
		string BaseLocation { get; }
		string Template { get; }
		string StartRow { get; }
		string StartColumn { get; }
		string ExcelFileType { get; }
		bool ShowContextHeader { get; }
		bool DenyXFrameOptions { get; }
		string ExcelFilePath { get; }
		Image Image { get; }
		Image DisabledImage { get; }
		string Caption { get; }
		string Layout { get; }
		string ImageClass { get; }
		string AlternateText { get; }
		string ButtonClass { get; }
		string Tooltip { get; }
		/// <summary>
		/// One flag for each screen-size class says whether the action is shown at that size.
		/// </summary>
		bool ShowInExtraSmall { get; }
		bool ShowInSmall { get; }
		bool ShowInMedium { get; }
		bool ShowInLarge { get; }
		bool UseColumnSelectionInExport { get; }
		bool DefaultMode { get; }
	}
}
