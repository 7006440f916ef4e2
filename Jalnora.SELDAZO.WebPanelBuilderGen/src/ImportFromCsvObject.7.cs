/*
 * Describes the CSV import objects generated for a grid. An abstract base reads the generated
 * names, the enabled flag and the layout procedure from the grid node. Two subclasses differ only
 * in which generated name they report: the import procedure or its preview procedure. Both share
 * the same column selection from ItemsToPrint, so the import and the preview cover identical
 * fields.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	using System.Collections.Generic;

	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Report;
	using Jalnora.Genexus.Common.Objects;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;

	/// <summary>
	///   ImportFromCsvAbstractObject class
	/// </summary>
	public abstract class ImportFromCsvAbstractObject : Jalnora.SELDAZO.Common.ExportObject, IImportHelper
	{
		#region Constructors

		public ImportFromCsvAbstractObject(GridNode gridNode):
			base(gridNode)
		{}

		#endregion Constructors

		#region Public Members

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

		/// <summary>
		/// Both the import and the preview objects report false here whenever the grid's CSV import
		/// switch is off.
		/// </summary>
		public override bool ShouldBeGenerated
		{
			get
			{
				return _gridNode.ImportFromCsvEnabled;
			}
		}

		public override Jalnora.Genexus.Common.Objects.Procedure LayoutProcedure
		{
			get { return _gridNode.ImportFromCsvLayoutProcedure; }
		}

		/// <summary>
		/// Walks the children of the grid's columns node in order and yields only attribute or
		/// variable nodes whose UseInCSVImportExport flag is set. Any other node type, or an
		/// unflagged column, is skipped, so an empty or all-unflagged column list yields nothing.
		/// </summary>
		public override IEnumerable<IDataItem> ItemsToPrint()
		{
			foreach (BaseDesignerNode node in _gridNode.GetChildByType<GridColumnsNode>().Children)
			{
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

		#endregion Public Members
	}

	/// <summary>
	///   ImportFromCsvObject class
	/// </summary>
	public class ImportFromCsvObject : ImportFromCsvAbstractObject
	{
		#region Constructors

		public ImportFromCsvObject(GridNode gridNode):
			base(gridNode)
		{}

		#endregion Constructors

		#region Public Members

		public override string GeneratedObjectName
		{
			get { return ImportProcedureName; }
		}

		#endregion Public Members
	}

	/// <summary>
	///   ImportFromCsvPreviewObject class
	/// </summary>
	public class ImportFromCsvPreviewObject : ImportFromCsvAbstractObject
	{
		#region Constructors

		public ImportFromCsvPreviewObject(GridNode gridNode):
			base(gridNode)
		{}

		#endregion Constructors

		#region Public Members

		public override string GeneratedObjectName
		{
			get { return ImportPreviewProcedureName; }
		}

		#endregion Public Members
	}
}
