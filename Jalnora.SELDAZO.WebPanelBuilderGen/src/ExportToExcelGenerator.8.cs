/*
 * Describes the grid's Export toolbar action. The constructor builds an ExportToExcel
 * collection-processing object from the grid node, a new ExportObject and the grid's model, then
 * hands it to the base generator together with the export standard action. The generator keeps a
 * typed reference to that object. The object name, the condition and whether the action is
 * generated all come from the grid node. The position comes from the action layout, and the report
 * helper comes from the collection-processing object.
 */
using System.Windows.Forms;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common.ExtendProperties.Specialized;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.Common.ObjectsGenerator;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.CommonObjects;
using Jalnora.SELDAZO.WebPanelBuilderGen.ExtendProperties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public class ExportToExcelGenerator : CollectionProcessingGenerator
	{
		GridNode gridNode => (GridNode)iGrid;

		private readonly Jalnora.SELDAZO.Common.Report.ExportToExcel exportToExcel;

		public Jalnora.SELDAZO.Common.Report.ExportToExcel ExportToExcel => exportToExcel;

		#region Constructor /destructor

		public ExportToExcelGenerator(GridNode gridNode) : base(gridNode, GlobalSettings.ExportStandardAction, new Jalnora.SELDAZO.Common.Report.ExportToExcel((Jalnora.SELDAZO.Common.IGrid)gridNode, new ExportObject(gridNode), gridNode.Model))
		{
			// Casts the base's CollectionProcessingObject back to the concrete report type; this
			// throws if it is not an ExportToExcel.
			exportToExcel = (Jalnora.SELDAZO.Common.Report.ExportToExcel)CollectionProcessingObject;
		}

		#endregion

		/// <summary>
		/// Marks this generator as the Export report type.
		/// </summary>
		public override ReportTypes Id => ReportTypes.Export;

		#region Methods
		/// <summary>
		/// The export object's name is whatever the grid node has generated for it.
		/// </summary>
		public override string GetObjectName()
		{
			return gridNode.GeneratedExportObjectName;
		}

		protected override IBaseReportHelper GetExportHelper()
		{
			return CollectionProcessingObject.BaseReportHelper;
		}

		#endregion

		#region IActionGenerator Members

		/// <summary>
		/// Position is read through the export object's own standard action, not directly from
		/// GlobalSettings.
		/// </summary>
		public override string Position { get { return ExportToExcel.ExportStandardAction.Layout; } }

        /// <summary>
        /// Returns if the Export action can be generated for the given grid
        /// </summary>
        public override bool ShouldBeGenerated { get { return gridNode.Export && gridNode.IsExportSupported(); } }

        /// <summary>
		/// Visual aid of the action. It can be null, in that case the conditional containing this action uses the default column.
		/// Tipically Constant.ToolbarControl.Export or Constant.ToolbarControl.Print.
		/// </summary>
		public override string ControlId { get { return "ExportControl"; } }

		/// <summary>
		/// Typical: Constant.Events.Click.
		/// </summary>
		public override string EventId { get { return "ExportEvent"; } }

		/// <summary>
		/// Uses the grid's own export condition, whereas the import generator returns a null
		/// condition.
		/// </summary>
		public override string Condition
		{
			get { return gridNode.ExportCondition; }
		}

		#endregion
	}
}
