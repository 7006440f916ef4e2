/*
 * Preview counterpart of the CSV import object: it has the same columns, enabling flag and layout,
 * but names its output after the grid's preview procedure.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    using Nodes;

    public class ImportFromCsvPreviewObject : ImportFromCsvAbstractObject
    {
        public ImportFromCsvPreviewObject(GridNode gridNode) : base(gridNode) { }

        public override string GeneratedObjectName
        {
            get { return ImportPreviewProcedureName; }
        }
    }
}
