/*
 * Generates a grid's CSV import procedure, naming it with the grid's import procedure name and
 * taking its columns and enable switch from the base.
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public class ImportFromCsvObject : ImportFromCsvAbstractObject
    {
        public override string GeneratedObjectName
        {
            get
            {
                return ImportProcedureName;
            }
        }

        public ImportFromCsvObject(GridNode gridNode) : base(gridNode) { }
    }
}
