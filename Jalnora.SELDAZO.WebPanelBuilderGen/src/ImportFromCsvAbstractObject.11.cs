/*
 * Provides the shared base for a grid's CSV import generators. Every value it exposes is read from
 * the grid node handed to the base constructor, so each grid controls whether generation happens,
 * which layout procedure is used and what the generated objects are called. The two derived
 * classes shown pick one of these names as their generated object name, and they inherit the
 * column selection made in ItemsToPrint.
 */
using System.Collections;
using System.Collections.Generic;
using Jalnora.Common.Framework.Procedure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.PatternParts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.Common.Framework.Procedure.LinkedTypes;
using Jalnora.Genexus.Common.Objects.Transactions;
using Jalnora.Genexus.Common.Parts.Attributes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public abstract class ImportFromCsvAbstractObject : ExportObject, Jalnora.SELDAZO.Common.Report.IImportHelper
    {
        /// <summary>
        /// Each name getter reads the grid node on every access rather than caching a value at
        /// construction, so it always reflects the grid's current settings.
        /// </summary>
        public string ImportProcedureName
        {
            get
            {
                return _gridNode.ImportFromCsvGeneratedObjectName;
            }
        }

        public string ImportPreviewProcedureName
        {
            get
            {
                return _gridNode.ImportFromCsvPreviewGeneratedObjectName;
            }
        }

        public string ImportPreviewWebPanelName
        {
            get
            {
                return _gridNode.ImportFromCsvPreviewPanelGeneratedObjectName;
            }
        }

        /// <summary>
        /// Generation follows the grid's CSV import switch, and that applies equally to every
        /// derived class.
        /// </summary>
        public override bool ShouldBeGenerated
        {
            get { return _gridNode.ImportFromCsvEnabled; }
        }

        public override Procedure LayoutProcedure
        {
            get { return _gridNode.ImportFromCsvLayoutProcedure; }
        }

        public ImportFromCsvAbstractObject(GridNode gridNode) : base(gridNode) {}

        /// <summary>
        /// Return all the items that needs to be printed
        /// </summary>
        public override IEnumerable<IDataItem> ItemsToPrint()
        {
            // Walks the grid's column nodes in their stored order and yields only attribute or
            // variable columns whose CSV import/export flag is set. Columns of any other node
            // type, and unflagged columns, are skipped. Because this is an iterator, the children
            // are read when enumeration starts, not when the method is called.
            foreach (BaseDesignerNode node in _gridNode.GetChildByType<GridColumnsNode>().Children)
            {
                if (node is AttributeNode)
                {
                    if (((AttributeNode)node).UseInCSVImportExport)
                        yield return node as IDataItem;
                }
                else
                {
                    if (node is VariableNode)
                    {
                        if (((VariableNode)node).UseInCSVImportExport)
                            yield return node as IDataItem;
                    }
                }

            }
        }
    }
}
