/*
 * Describes the CSV export generated for a grid: whether it is generated, its object name and its
 * layout procedure are all read from the grid node, and ItemsToPrint picks the columns to export.
 */
using System.Collections.Generic;

using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Report;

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
			get { return _gridNode.ExportToCsvGeneratedObjectName; }
		}

		public override bool ShouldBeGenerated
		{
			get { return _gridNode.ExportToCsv; }
		}

		public override Procedure LayoutProcedure
		{
			get { return _gridNode.ExportToCsvLayoutProcedure; }
		}


		/// <summary>
		/// Yields, in the grid's column order, each attribute or variable column whose
		/// UseInCSVImportExport flag is set; other node kinds and unflagged columns yield nothing.
		/// </summary>
		public override IEnumerable<IDataItem> ItemsToPrint()
		{
			//Variables and attributes
			foreach (BaseDesignerNode node in _gridNode.GetChildByType<GridColumnsNode>().Children)
			{
				AttributeNode attNode = node as AttributeNode;
				if (attNode != null && attNode.UseInCSVImportExport)
				{
					yield return attNode as IDataItem;
					// An accepted attribute node skips the variable cast below.
					continue;
				}

				VariableNode variableNode = node as VariableNode;
				if (variableNode != null && variableNode.UseInCSVImportExport)
				{
					yield return variableNode as IDataItem;
				}
			}
		}

	}
}
