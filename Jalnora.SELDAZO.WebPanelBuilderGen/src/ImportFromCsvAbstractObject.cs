/*
 * Defines the processing objects for CSV import. The shared base reads object names, enablement
 * and the layout procedure from the grid node and selects which grid columns take part. The two
 * concrete classes differ only in the generated object name they report: the import procedure or
 * the preview procedure.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Report;
using static Jalnora.SELDAZO.Common.Report.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Udm.Framework;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public abstract class ImportFromCsvAbstractObject : ExportObject, IImportHelper
	{
		public ImportFromCsvAbstractObject(GridNode gridNode) : base(gridNode) { }
		public string ImportProcedureName { get => _gridNode.ImportFromCsvGeneratedObjectName;  }
		public string ImportPreviewProcedureName { get => _gridNode.ImportFromCsvPreviewGeneratedObjectName; }
		public string ImportPreviewWebPanelName { get => _gridNode.ImportFromCsvPreviewPanelGeneratedObjectName; }
		/// <summary>
		/// Only the import flag is checked here, while ImportFromCsvGenerator also requires export
		/// support.
		/// </summary>
		public override bool ShouldBeGenerated => _gridNode.ImportFromCsvEnabled;
		public override Procedure LayoutProcedure => _gridNode.ImportFromCsvLayoutProcedure;

		/// <summary>
		/// Walks the direct children of the grid's GridColumnsNode in order. It yields only
		/// attribute or variable columns with UseInCSVImportExport set; other node kinds are
		/// skipped.
		/// </summary>
		public override IEnumerable<IDataItem> ItemsToPrint()
		{
			foreach (var attributeNode in _gridNode.GetChildByType<GridColumnsNode>().Children)
			{
				if ((attributeNode is AttributeNode && (attributeNode as AttributeNode).UseInCSVImportExport) ||
				    (attributeNode is VariableNode && (attributeNode as VariableNode).UseInCSVImportExport)
				)
					yield return attributeNode as IDataItem;
			}
		}
	}

	public class ImportFromCsvObject : ImportFromCsvAbstractObject
	{
		public ImportFromCsvObject(GridNode gridNode) : base(gridNode) { }
		public override string GeneratedObjectName => ImportProcedureName;
	}

	public class ImportFromCsvPreviewObject : ImportFromCsvAbstractObject
	{
		public ImportFromCsvPreviewObject(GridNode gridNode) : base(gridNode) { }
		public override string GeneratedObjectName => ImportPreviewProcedureName;
	}
}
