/*
 * Extends the shared action settings with main-program, generated-name format, column selection,
 * title row, export layout procedure and Excel file path.
 */
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Common.Entities
{
    public interface IActionBase : IStandardAction
    {
        bool MainProgram { get; }
        string GeneratedObjectNameFormat { get; }
        bool UseColumnSelectionInExport { get; }
        bool ColumnTitlesRow { get; }
        Procedure ExportLayout { get; }
        string ExcelFilePath { get; }
    }
}
