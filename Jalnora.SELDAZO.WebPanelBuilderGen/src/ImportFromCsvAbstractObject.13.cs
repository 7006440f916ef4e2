/*
 * Base for a grid's CSV import objects, giving the import procedure, preview procedure and preview
 * web panel names from the grid node. It is generated only when the grid's CSV import is enabled,
 * and its layout procedure comes from the grid's import settings.
 */
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public abstract class ImportFromCsvAbstractObject : ExportObject, IImportHelper
	{
		public ImportFromCsvAbstractObject(GridNode gridNode)
			: base(gridNode)
		{
		}

		public string ImportProcedureName => _gridNode.ImportFromCsvGeneratedObjectName;

		public string ImportPreviewProcedureName => _gridNode.ImportFromCsvPreviewGeneratedObjectName;

		public string ImportPreviewWebPanelName => _gridNode.ImportFromCsvPreviewPanelGeneratedObjectName;

		public override bool ShouldBeGenerated => _gridNode.ImportFromCsvEnabled;

		public override Procedure LayoutProcedure => _gridNode.ImportFromCsvLayoutProcedure;

		public override System.Collections.Generic.IEnumerable<IDataItem> ItemsToPrint()
		{
			// Uses the same selection as the export object, so import and export cover the same
			// flagged columns in the same column order.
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
