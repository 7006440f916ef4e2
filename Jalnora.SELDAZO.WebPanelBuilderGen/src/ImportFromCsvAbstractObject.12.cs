using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	/// <summary>
	/// Shared base for the CSV import objects; name, enablement, layout procedure and column list
	/// all come from the parent grid node, so subclasses differ only in the generated object name.
	/// </summary>
	public abstract class ImportFromCsvAbstractObject : ExportObject, IImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ImportFromCsvAbstractObject(GridNode gridNode): base(gridNode) {}

		/// <summary>
		/// Returns the ImportFromCsvGeneratedObjectName configured in the parent GridNode
		/// </summary>
		public string ImportProcedureName => _gridNode.ImportFromCsvGeneratedObjectName;
		/// <summary>
		/// Returns the ImportFromCsvPreviewGeneratedObjectName configured in the parent GridNode
		/// </summary>
		public string ImportPreviewProcedureName => _gridNode.ImportFromCsvPreviewGeneratedObjectName;
		/// <summary>
		/// Returns the ImportFromCsvPreviewPanelGeneratedObjectName configured in the parent GridNode
		/// </summary>
		public string ImportPreviewWebPanelName => _gridNode.ImportFromCsvPreviewPanelGeneratedObjectName;

		/// <summary>
		/// Returns the Import object enabled status from the parent grid node
		/// </summary>
		public override bool ShouldBeGenerated => _gridNode.ImportFromCsvEnabled;

		/// <summary>
		/// Returns the ImportFromCsvLayoutProcedure configured in the parent GridNode
		/// </summary>
		public override Procedure LayoutProcedure => _gridNode.ImportFromCsvLayoutProcedure;

		/// <summary>
		/// This method iterates all the columns defined in the Grid<br/>
		/// For each column used in CSV import/export, a return value element is added to the list
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IEnumerable<IDataItem> ItemsToPrint()
		{
			// Only direct children of the grid's columns node are visited, in their designer
			// order, which becomes the order of the listed items.
			foreach (BaseDesignerNode node in _gridNode.GetChildByType<GridColumnsNode>().Children)
			{
				// Attribute and variable columns are yielded only when marked for CSV
				// import/export; any other node type is skipped.
				if (node is AttributeNode attribute && attribute.UseInCSVImportExport)
				{
					yield return node as IDataItem;
					// Skips the variable check so an attribute column is yielded once.
					continue;
				}
				if(node is VariableNode variable && variable.UseInCSVImportExport)
				{
					yield return node as IDataItem;
				}
			}
		}
	}
}
