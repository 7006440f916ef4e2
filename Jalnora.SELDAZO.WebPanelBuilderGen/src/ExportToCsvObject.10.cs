/*
 * Describes a grid's CSV export object. Its generated name, its layout procedure and whether it is
 * generated at all are read from the grid node's export settings, and ItemsToPrint picks the
 * columns it prints.
 */
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public class ExportToCsvObject : ExportObject
	{
		public ExportToCsvObject(GridNode gridNode)
			: base(gridNode)
		{
		}

		public override string GeneratedObjectName => _gridNode.ExportToCsvGeneratedObjectName;

		public override bool ShouldBeGenerated => _gridNode.ExportToCsv;

		public override Procedure LayoutProcedure => _gridNode.ExportToCsvLayoutProcedure;

		public override System.Collections.Generic.IEnumerable<IDataItem> ItemsToPrint()
		{
			// Lazily yields the attribute and variable columns flagged for CSV, in column order,
			// and skips any other child node type.
			foreach (var child in _gridNode.GetChildByType<GridColumnsNode>().Children)
			{
				if (child is AttributeNode)
				{
					if ((child as AttributeNode).UseInCSVImportExport)
						yield return child as IDataItem;
				}
				else if (child is VariableNode)
				{
					if ((child as VariableNode).UseInCSVImportExport)
						yield return child as IDataItem;
				}
			}
		}
	}
}
