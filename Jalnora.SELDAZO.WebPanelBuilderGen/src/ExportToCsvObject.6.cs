/*
 * Describes a grid's CSV export: the generated object name, the on/off flag and the layout
 * procedure all come from the grid node. The printed items are the grid's column children that are
 * attribute or variable nodes marked for CSV import/export, kept in column order.
 */
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public class ExportToCsvObject : ExportObject
	{
		public ExportToCsvObject(GridNode gridNode) : base(gridNode) { }

		public override string GeneratedObjectName => _gridNode.ExportToCsvGeneratedObjectName;

		public override bool ShouldBeGenerated => _gridNode.ExportToCsv;

		public override Procedure LayoutProcedure => _gridNode.ExportToCsvLayoutProcedure;
		public override IEnumerable<IDataItem> ItemsToPrint()
		{
			// Because of yield, the columns are read only when the result is enumerated, not when
			// ItemsToPrint is called.
			foreach (BaseDesignerNode item in _gridNode.GetChildByType<GridColumnsNode>().Children)
			{
				// A column of any other node type, or with the CSV flag off, yields nothing.
				if (item is AttributeNode && (item as AttributeNode).UseInCSVImportExport)
				{
					yield return item as IDataItem;
				}
				else if (item is VariableNode && (item as VariableNode).UseInCSVImportExport)
				{
					yield return item as IDataItem;
				}
			}
		}
	}
}
