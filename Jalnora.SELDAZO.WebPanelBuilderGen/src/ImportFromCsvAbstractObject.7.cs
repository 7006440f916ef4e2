/*
 * Describes the CSV import side of a grid. The abstract base reads from the grid node the names of
 * the import procedure, the preview procedure and the preview web panel. It also reads whether
 * import is enabled and the import layout procedure, and applies the same column filter as the CSV
 * export. ImportFromCsvObject makes it concrete by naming its generated object after the import
 * procedure.
 */
using System.Collections;
using System.Collections.Generic;

using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Report;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using SELDAZO.Culture;
using LanviRa.Common.Report;
using LanviRa.Resources;
using SELDAZO.Diagnostics.Trace.Utils;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    // Since both objects (Import Layout and Panel) use the same Procedure, the artifacts are not independent and inheritance becomes necessary.
    public abstract class ImportFromCsvAbstractObject : ExportObject, IImportHelper
    {
        public ImportFromCsvAbstractObject(GridNode gridNode)
            : base(gridNode)
        {
        }
        /// <summary>
        /// These name properties read the grid node on every access, so callers always see its
        /// current values.
        /// </summary>
        public string ImportProcedureName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _gridNode.ImportFromCsvGeneratedObjectName; }
        }

        public string ImportPreviewProcedureName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _gridNode.ImportFromCsvPreviewGeneratedObjectName; }
        }

        public string ImportPreviewWebPanelName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _gridNode.ImportFromCsvPreviewPanelGeneratedObjectName; }
        }

        /// <summary>
        /// Import generation depends on ImportFromCsvEnabled, independently of the export's
        /// ExportToCsv flag.
        /// </summary>
        public override bool ShouldBeGenerated
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _gridNode.ImportFromCsvEnabled; }
        }

        public override Genexus.Common.Objects.Procedure LayoutProcedure
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _gridNode.ImportFromCsvLayoutProcedure; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<IDataItem> ItemsToPrint()
        {

            // This filter is identical to the export's, so import selects the same columns in the
            // same order.
            foreach (var item in _gridNode.GetChildByType<Nodes.GridColumnsNode>().Children)
            {
                if ((item is VariableNode && ((VariableNode)item).UseInCSVImportExport == true)
                        || (item is AttributeNode && ((AttributeNode)item).UseInCSVImportExport == true))
                {
                    yield return item as IDataItem;
                }
            }
        }
    }

    /// <summary>
    /// This is the concrete import object, and it adds only its generated name to the shared base.
    /// </summary>
    public class ImportFromCsvObject : ImportFromCsvAbstractObject
    {
        public ImportFromCsvObject(GridNode gridNode)
            : base(gridNode)
        {
        }

        /// <summary>
        /// The generated object is the import procedure itself, so its name matches
        /// ImportProcedureName.
        /// </summary>
        public override string GeneratedObjectName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ImportProcedureName; }
        }
    }
}
