/*
 * Common base for CSV import objects built from one grid node. It gives IImportHelper three
 * generated names read from the grid node: the import procedure, the preview procedure and the
 * preview web panel. It also ties generation to the grid's import-enabled flag and layout
 * procedure, and decides which columns take part. GeneratedObjectName is not set here, so each
 * subclass chooses which of the three names it stands for.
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
    public abstract class ImportFromCsvAbstractObject : ExportObject, IImportHelper
    {
        public ImportFromCsvAbstractObject(GridNode gridNode) : base(gridNode) { }

        /// <summary>
        /// The three names below are separate grid node values, so the import and its preview
        /// objects can be referred to by name from one helper.
        /// </summary>
        public string ImportProcedureName
        {
            get { return _gridNode.ImportFromCsvGeneratedObjectName; }
        }
        public string ImportPreviewProcedureName
        {
            get { return _gridNode.ImportFromCsvPreviewGeneratedObjectName; }
        }
        public string ImportPreviewWebPanelName
        {
            get { return _gridNode.ImportFromCsvPreviewPanelGeneratedObjectName; }
        }
        public override bool ShouldBeGenerated
        {
            get { return _gridNode.ImportFromCsvEnabled; }
        }

        public override Jalnora.Genexus.Common.Objects.Procedure LayoutProcedure
        {
            get { return _gridNode.ImportFromCsvLayoutProcedure; }
        }
        /// <summary>
        /// Uses the same rule as ExportToCsvObject: only flagged attribute and variable columns, in
        /// column order. Export and import therefore choose the same columns from the same grid.
        /// </summary>
        public override IEnumerable<IDataItem> ItemsToPrint()
        {
            foreach (BaseDesignerNode node in _gridNode.GetChildByType<GridColumnsNode>().Children)
            {
                if (node is AttributeNode && ((AttributeNode)node).UseInCSVImportExport)
                    yield return (IDataItem)node;
                else if (node is VariableNode && ((VariableNode)node).UseInCSVImportExport)
                    yield return (IDataItem)node;
            }
        }
    }
}
