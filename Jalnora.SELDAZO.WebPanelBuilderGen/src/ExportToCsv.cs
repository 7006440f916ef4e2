/*
 * Builds the CSV export for a grid and decides which grid columns go into it. ExportToCsvGenerator
 * takes a grid node, creates one ExportToCsv report around a paired ExportToCsvObject, and passes
 * that report to a single ImportExportProcedureGenerator. It also supplies the control and event
 * identifiers, the layout position and an optional condition. The generator applies only when the
 * grid enables CSV export and supports export. ExportToCsvObject supplies the columns to write:
 * flagged attribute and variable columns, in column order.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.Common.Report;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.UDM;


namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	//---------------------------------------------------------------------
	/// <summary>
	/// ExportToCsv Generator
	/// </summary>

	public class ExportToCsvGenerator : ImportExportGenerator
	{
		#region Private Attributes

		/// <summary>
		/// Created once in the constructor and reused by every member that reads exportToCsvReport.
		/// </summary>
		ExportToCsv _exportToCsv;

		/// <summary>
		/// Casts the base class's iGrid to GridNode, so it throws InvalidCastException if iGrid
		/// holds any other type.
		/// </summary>
		GridNode gridNode { get { return (GridNode)iGrid; } }
		ExportToCsv exportToCsvReport { get { return _exportToCsv; } }

		#endregion //Private Attributes

		#region Contructor

		//-----------------------------------------------------------------
		public ExportToCsvGenerator(GridNode gridNode)
			: base(gridNode, GlobalSettings.GetExportCsvStandardAction(gridNode.Model))
		{
			// The same grid node feeds both the report and its export object, so both read the
			// same name, flags and layout procedure.
			_exportToCsv = new ExportToCsv(gridNode, new ExportToCsvObject(gridNode), gridNode.Model);
		}

		#endregion Contructor

		#region Public Methods
		
		//-----------------------------------------------------------------
		public override IEnumerable<IObjectGenerator> GetGeneratedObjects()
		{
			// Yields exactly one procedure generator, labelled with the ExportToCsv enum name and
			// owned by this generator.
			yield return new ImportExportProcedureGenerator(exportToCsvReport, ReportTypes.ExportToCsv.ToString(), this);
		}

		#endregion Public Methods

		#region Properties

		//-----------------------------------------------------------------
		public override ReportTypes Id
		{
			get
			{
				return ReportTypes.ExportToCsv;
			}
		}

		//-----------------------------------------------------------------
		public override string GetObjectName()
		{
			return gridNode.ExportToCsvGeneratedObjectName;
		}

		//-----------------------------------------------------------------
		public override string Position
		{
			get
			{
				// The position comes from the report's export action layout, not from the grid
				// node.
				return exportToCsvReport.ExportAction.Layout;
			}
		}

		//-----------------------------------------------------------------
		public override bool ShouldBeGenerated
		{
			get
			{
				// Both must hold. ExportToCsvObject.ShouldBeGenerated checks only the flag, so the
				// two disagree when the grid enables CSV export but does not support export.
				return gridNode.ExportToCsv && gridNode.IsExportSupported();
			}
		}

		//-----------------------------------------------------------------
		public override string ControlId
		{
			get
			{
				return "ExportToCsvControl";
			}
		}

		//-----------------------------------------------------------------
		public override string EventId
		{
			get
			{
				return "ExportToCsvEvent";
			}
		}

		//-----------------------------------------------------------------
		public override string Condition
		{
			get
			{
				Code condition = gridNode.ExportToCsvCondition;
				// Returns null rather than an empty string when the grid has no export condition.
				return condition != null ? condition.StrCode : null;
			}
		}

		#endregion //Properties

		#region Protected Methods

		//-----------------------------------------------------------------
		protected override IBaseReportHelper GetExportHelper()
		{
			// The helper comes from CollectionProcessingObject, not from the ExportToCsv report
			// built in the constructor.
			return CollectionProcessingObject.BaseReportHelper;
		}

		#endregion Protected Methods
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// ExportToCsv Object Helper
	/// </summary>
	
	public class ExportToCsvObject : ExportObject
	{
		#region Constructors

		//-----------------------------------------------------------------
		public ExportToCsvObject(GridNode gridNode) :
			base(gridNode)
		{
		}
		#endregion Constructors

		#region Export Object

		//-----------------------------------------------------------------
		public override string GeneratedObjectName
		{
			get
			{
				return _gridNode.ExportToCsvGeneratedObjectName;
			}
		}
		
		//-----------------------------------------------------------------
		public override bool ShouldBeGenerated
		{
			get
			{
				return _gridNode.ExportToCsv;
			}
		}

		//-----------------------------------------------------------------
		public override Procedure LayoutProcedure
		{
			get
			{
				return _gridNode.ExportToCsvLayoutProcedure;
			}
		}

		//-----------------------------------------------------------------
		public override IEnumerable<IDataItem> ItemsToPrint()
		{
			// Walks the children of the grid's GridColumnsNode lazily, in their stored order.
			foreach (BaseDesignerNode child in _gridNode.GetChildByType<GridColumnsNode>().Children)
			{
				// Only attribute and variable nodes marked UseInCSVImportExport are yielded, and
				// all other nodes are skipped. For example, with columns A (flagged attribute), V
				// (unflagged variable) and B (flagged attribute), the result is A, B.
				if (child is AttributeNode && ((AttributeNode)child).UseInCSVImportExport)
					yield return child as IDataItem;
				
				else if (child is VariableNode && ((VariableNode)child).UseInCSVImportExport)
					yield return child as IDataItem;
			}
		}

		#endregion Export Object
	}
}
