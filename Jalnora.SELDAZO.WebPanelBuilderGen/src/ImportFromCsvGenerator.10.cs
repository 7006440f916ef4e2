using Artech.Architecture.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common.ExtendProperties.Specialized;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.Common.ObjectsGenerator;
using Jalnora.SELDAZO.Common.ObjectsGenerator.Exceptions;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.CommonObjects;
using Jalnora.SELDAZO.WebPanelBuilderGen.ExtendProperties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Utils;
using System.Linq;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    /// <summary>
    /// Toolbar action that imports CSV rows into a grid through a generated import object.
    /// </summary>
    public class ImportFromCsvGenerator : CollectionProcessingGenerator
	{
		GridNode gridNode => (GridNode)iGrid;

		#region Constructor /destructor

		/// <summary>
		/// The report object is created here with its own import object and the grid's model, so
		/// each generator owns one.
		/// </summary>
		public ImportFromCsvGenerator(GridNode gridNode)
			: base(gridNode, GlobalSettings.ImportFromCsvStandardAction, new Jalnora.SELDAZO.Common.Report.ImportFromCsv((Jalnora.SELDAZO.Common.IGrid)gridNode, new ImportFromCsvObject(gridNode), gridNode.Model))
		{
		}

		#endregion

        #region Properties

        public override ReportTypes Id => ReportTypes.ImportFromCsv;

		#endregion

		#region Methods

        /// <summary>
        /// Returns the name of the object that imports from the file for the current grid.
        /// </summary>
        /// <returns>Name of the import object.</returns>
        public override string GetObjectName()
		{
			// The name is taken from the grid node and is not computed here.
			return gridNode.ImportFromCsvGeneratedObjectName;
		}

		/// <summary>
		/// Identifier of the position in the Toolbar. It can be a NormalizedPosition to sort the items, or 
		/// Tipically Constant.ToolbarPosition.Before and Constant.ToolbarPosition.After (for get param) to
		/// place the item before or after any item, respectively.
		/// </summary>
		public override string Position { get { return GlobalSettings.ImportFromCsvStandardAction.Layout; } }

        /// <summary>
        /// Returns if the Import action can be generated for the given grid
        /// </summary>
        public override bool ShouldBeGenerated { get { return gridNode.ImportFromCsvEnabled && gridNode.IsExportSupported(); } }

		/// <summary>
		/// Visual aid of the action. It can be null, in that case the conditional containing this action uses the default column.
		/// Tipically Constant.ToolbarControl.Export or Constant.ToolbarControl.Print.
		/// </summary>
		public override string ControlId { get { return "ImportFromCsvCtl"; } }

        /// <summary>
        /// Typical: Constant.Events.Click.
        /// </summary>
        public override string EventId { get { return "ImportFromCsv"; } }

        protected override IBaseReportHelper GetExportHelper()
        {
            return CollectionProcessingObject.BaseReportHelper;
        }

		/// <summary>
		/// Null means the import action is shown with no condition.
		/// </summary>
		public override string Condition
        {
            get { return null; }
        }

        #endregion
    }
}
