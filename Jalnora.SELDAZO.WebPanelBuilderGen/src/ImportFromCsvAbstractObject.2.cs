/*
 * Shared base for the generated CSV import objects: enablement, the layout procedure and three
 * generated names are read from the grid node, and each subclass picks which name becomes its
 * GeneratedObjectName. The items printed are the grid columns flagged for CSV import/export,
 * picked the same way as on the export side.
 */
using System.Collections.Generic;

using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public abstract class ImportFromCsvAbstractObject : ExportObject, IImportHelper, IBaseReportHelper
	{

		#region Constructors
		public ImportFromCsvAbstractObject(GridNode gridNode)
			: base(gridNode)
		{

		}
		#endregion //Constructors

		#region Properties
		public string ImportProcedureName
		{
			get { return _gridNode.ImportFromCsvGeneratedObjectName; }
		}
		public string ImportPreviewProcedureName
		{
			get { return _gridNode.ImportFromCsvPreviewGeneratedObjectName; }
		}
		public string ImportPreviewWebPanelName
		{
			get { return _gridNode.ImportFromCsvPreviewPanelGeneratedObjectName; }
		}

		public override bool ShouldBeGenerated
		{
			get { return _gridNode.ImportFromCsvEnabled; }
		}

		public override Procedure LayoutProcedure
		{
			get { return _gridNode.ImportFromCsvLayoutProcedure; }
		}
		#endregion // properties


		#region Protected Methods

		/// <summary>
		/// Attribute nodes are tested first and continue past the variable check; a node that is
		/// neither type, or has the flag unset, is skipped, so a grid with no flagged columns
		/// yields an empty sequence.
		/// </summary>
		public override IEnumerable<IDataItem> ItemsToPrint()
		{
			//Variables and attributes
			foreach (BaseDesignerNode node in _gridNode.GetChildByType<GridColumnsNode>().Children)
			{
				AttributeNode attNode = node as AttributeNode;
				if (attNode != null && attNode.UseInCSVImportExport == true)
				{
					yield return attNode as IDataItem;
					continue;
				}

				VariableNode varNode = node as VariableNode;
				if (varNode != null && varNode.UseInCSVImportExport == true)
				{
					yield return varNode as IDataItem;
				}
			}
		}
		#endregion //  Protected Methods

	}
}
