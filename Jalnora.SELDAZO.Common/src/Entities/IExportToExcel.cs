/*
 * Adds start row, start column, file type and template to exports, all held as strings.
 */
namespace Jalnora.SELDAZO.Common.Entities
{
    public interface IExportToExcel:IExportAction 
    {
        string StartRow { get; }
        string StartColumn { get; }
        string ExcelFileType { get; }
        string Template { get; }
    }
}
