/*
 * Describes the CSV export object for a grid node. Its name, whether it is generated and its
 * layout procedure all come straight from the grid node passed to the base class, and ItemsToPrint
 * picks which grid columns go into the export.
 */
using Jalnora.Common.Framework.Command;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.DefaultProperties.Visible;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Structure;
using Jalnora.SELDAZO.WPBuilder;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System.Collections.Generic;
using Jalnora.SELDAZO.Common.Platform.Strategies;
using Jalnora.SELDAZO.Common.Target.Platforms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public class ExportToCsvObject : ExportObject
    {
        public ExportToCsvObject(GridNode gridNode) : base(gridNode) { }

        public override string GeneratedObjectName
        {
            get { return _gridNode.ExportToCsvGeneratedObjectName; }
        }

        public override bool ShouldBeGenerated
        {
            get { return _gridNode.ExportToCsv; }
        }

        public override Jalnora.Genexus.Common.Objects.Procedure LayoutProcedure
        {
            get { return _gridNode.ExportToCsvLayoutProcedure; }
        }

        /// <summary>
        /// Yields, in column order, only attribute and variable columns flagged
        /// UseInCSVImportExport, and skips every other column. Because this is an iterator, the
        /// grid's columns are read when the caller enumerates, not when this is called.
        /// </summary>
        public override IEnumerable<IDataItem> ItemsToPrint()
        {
            foreach (BaseDesignerNode node in _gridNode.GetChildByType<GridColumnsNode>().Children)
            {
                // For example, columns [flagged attribute, unflagged variable, flagged variable]
                // yield the first and third.
                if (node is AttributeNode && ((AttributeNode)node).UseInCSVImportExport)
                    yield return (IDataItem)node;
                else if (node is VariableNode && ((VariableNode)node).UseInCSVImportExport)
                    yield return (IDataItem)node;
            }
        }
    }
}
