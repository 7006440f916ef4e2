/*
 * Generated CSV import procedure for a grid: the base class supplies columns, layout and enabling,
 * and this type names the output after the import procedure.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    using Content;
    using Nodes;

    public class ImportFromCsvObject : ImportFromCsvAbstractObject
    {
        public ImportFromCsvObject(GridNode gridNode) : base(gridNode) { }

        public override string GeneratedObjectName
        {
            get { return ImportProcedureName; }
        }
    }
}
