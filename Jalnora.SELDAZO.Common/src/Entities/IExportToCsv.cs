/*
 * Narrows the export contract with a flag for exporting selected columns only.
 */
namespace Jalnora.SELDAZO.Common.Entities
{
    public interface IExportToCsv : IExportAction
    {
        bool SelectedColumnsOnly { get; }
    }
}
