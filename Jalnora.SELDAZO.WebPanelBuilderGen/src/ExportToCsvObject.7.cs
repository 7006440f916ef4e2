/*
 * Describes how the CSV export object for a grid is generated. Each property reads the wrapped
 * grid node held by the ExportObject base: the generated name, whether to generate it at all, and
 * the layout procedure. ItemsToPrint picks which grid columns go into the CSV.
 */
using System.Collections;
using System.Collections.Generic;

using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.Report;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using SELDAZO.Culture;
using LanviRa.Common.Report;
using LanviRa.Resources;
using SELDAZO.Diagnostics.Trace.Utils;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public class ExportToCsvObject : ExportObject
    {
        public ExportToCsvObject(GridNode gridNode)
            : base(gridNode)
        {
        }

        public override string GeneratedObjectName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _gridNode.ExportToCsvGeneratedObjectName; }
        }

        public override bool ShouldBeGenerated
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _gridNode.ExportToCsv; }
        }

        public override Genexus.Common.Objects.Procedure LayoutProcedure
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _gridNode.ExportToCsvLayoutProcedure; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<IDataItem> ItemsToPrint()
        {
            // The iterator is lazy, so the grid is not read until the caller enumerates. Columns
            // are yielded in their child order.
            foreach (var item in _gridNode.GetChildByType<GridColumnsNode>().Children)
            {
                // Only variable and attribute columns flagged UseInCSVImportExport pass. Any other
                // kind of column node is skipped.
                if ((item is VariableNode && ((VariableNode)item).UseInCSVImportExport == true)
                        || (item is AttributeNode && ((AttributeNode)item).UseInCSVImportExport == true))
                {
                    // The as cast yields null for a passing node that does not implement
                    // IDataItem.
                    yield return item as IDataItem;
                }
            }
        }
    }
}
