/*
 * Gathers the CSV-import settings that one grid node shares with its generated objects: whether
 * they are built, their layout procedure, the three generated names, and which grid columns take
 * part in the import.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	using System.Collections.Generic;
	using Jalnora.Genexus.Common.Objects;
	using Jalnora.SELDAZO.Common.Report;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

	public abstract class ImportFromCsvAbstractObject : ExportObject, IImportHelper
	{
		#region Constructors

		public ImportFromCsvAbstractObject(GridNode gridNode)
			: base(gridNode)
		{
		}

		#endregion

		#region IImportHelper implementation.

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

		#endregion

		#region ExportAbstractObject overrides

		public override bool ShouldBeGenerated
		{
			get
			{				
				return _gridNode.ImportFromCsvEnabled;
			}
		}

		public override Procedure LayoutProcedure
		{
			get
			{
				return _gridNode.ImportFromCsvLayoutProcedure;
			}
		}
 
		//---------------------------------------------------------------

		public override IEnumerable<IDataItem> ItemsToPrint()
		{
			// Columns are read in their child order, so the yielded items keep the grid's column
			// order; children that are neither attribute nor variable nodes are skipped.
			foreach (BaseDesignerNode node in _gridNode.GetChildByType<GridColumnsNode>().Children)
			{
				// Attribute and variable nodes each carry their own UseInCSVImportExport flag, so
				// each type is tested separately; a column with the flag off is left out.
				if (node is AttributeNode && ((AttributeNode)node).UseInCSVImportExport)
				{
					yield return node as IDataItem;
				}
				else if (node is VariableNode && ((VariableNode)node).UseInCSVImportExport)
				{
					yield return node as IDataItem;
				}
			}
		}

		#endregion
	}
}
