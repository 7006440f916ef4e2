/*
 * Shared base for CSV import objects built from a grid node. It exposes the import procedure,
 * preview procedure and preview panel names, all read from the grid node. Generation depends on
 * the grid's import flag and uses the grid's import layout procedure. Subclasses still have to
 * supply the generated object name.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ObjectTemplates;
using Jalnora.SELDAZO.Common.Parameters;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public abstract class ImportFromCsvAbstractObject : ExportObject, IImportHelper
	{
		public ImportFromCsvAbstractObject(GridNode gridNode) : base(gridNode) { }

		public string ImportProcedureName => _gridNode.ImportFromCsvGeneratedObjectName;
		public string ImportPreviewProcedureName => _gridNode.ImportFromCsvPreviewGeneratedObjectName;
		public string ImportPreviewWebPanelName => _gridNode.ImportFromCsvPreviewPanelGeneratedObjectName;

		public override bool ShouldBeGenerated => _gridNode.ImportFromCsvEnabled;

		public override Procedure LayoutProcedure => _gridNode.ImportFromCsvLayoutProcedure;

		/// <summary>
		/// This uses the same column filter as ExportToCsvObject, so imported and exported CSV
		/// columns line up only while both filters stay identical.
		/// </summary>
		public override IEnumerable<IDataItem> ItemsToPrint()
		{
			foreach (BaseDesignerNode item in _gridNode.GetChildByType<GridColumnsNode>().Children)
			{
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
