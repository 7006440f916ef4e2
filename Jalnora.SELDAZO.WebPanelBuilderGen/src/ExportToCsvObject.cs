/*
 * Reuses all of ExportObject's column-selection and report metadata logic for CSV, changing only
 * the object name, the layout procedure, the generation flag and which columns are printed.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using System;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.Language;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public class ExportToCsvObject : ExportObject
    {
        public ExportToCsvObject(GridNode gridNode) : base(gridNode)
        {
        }

        public override string GeneratedObjectName
        {
            get { return _gridNode.ExportToCsvGeneratedObjectName; }
        }

        public override bool ShouldBeGenerated => _gridNode.ExportToCsv;

        public override Procedure LayoutProcedure => _gridNode.ExportToCsvLayoutProcedure;

        /// <summary>
        /// Unlike the base filter, Visible is ignored: any attribute or variable column with
        /// UseInCSVImportExport is yielded, so a hidden column is still written. Example: a hidden
        /// column B with the CSV flag is included, while a visible column C without it is not.
        /// </summary>
        public override IEnumerable<IDataItem> ItemsToPrint()
        {
            foreach (BaseDesignerNode child in _gridNode.GetChildByType<GridColumnsNode>().Children)
            {
                if (child is AttributeNode && (child as AttributeNode).UseInCSVImportExport ||
                    child is VariableNode && (child as VariableNode).UseInCSVImportExport)
                {
                    yield return child as IDataItem;
                }
            }
        }
    }
}
