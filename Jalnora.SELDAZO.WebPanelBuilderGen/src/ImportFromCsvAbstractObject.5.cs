/*
 * Supplies the CSV import objects generated for a grid. The abstract base gives the import helper
 * the names of the import procedure, the preview procedure and the preview web panel, all taken
 * from the grid node. It enables generation from the grid's import flag and lists the same flagged
 * variable and attribute columns as the export side. The concrete class only sets its generated
 * name to the import procedure's name.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	#region Using Directives
	using System.Collections.Generic;
	using Artech.Architecture.Common.Collections;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Properties;
	using Artech.Common.Properties;
	using Artech.Common.Framework.Organization;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Objects;
	using Jalnora.SELDAZO.Common.Report;
	using Jalnora.SELDAZO.Common.Tools;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.ObjectDesigner.IJ;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.Common.Managers;
	using Jalnora.SELDAZO.Common.Tools.WebControls;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
	using Jalnora.SELDAZO.Domain.ExternalFunctions;
	#endregion


    public abstract  class ImportFromCsvAbstractObject : ExportObject,IImportHelper
    {
        #region Constructors
        public ImportFromCsvAbstractObject(GridNode gridNode) : base(gridNode)
        {
        }
        #endregion

        #region Properties
        #region IImportHelper

        /// <summary>
        /// These three names are exposed through IImportHelper, and each is read from the grid node
        /// on every access rather than stored.
        /// </summary>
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
        /// <summary>
        /// Import is generated only when the grid's import flag is set, independently of the export
        /// flag.
        /// </summary>
        public override bool ShouldBeGenerated
        {
            get { return _gridNode.ImportFromCsvEnabled; }
        }
        public override Procedure LayoutProcedure
        {
            get { return _gridNode.ImportFromCsvLayoutProcedure; }
        }

        #endregion
        #region Override Methods

        /// <summary>
        /// Mirrors the export column filter, so a column flagged for CSV is both exported and
        /// imported, in the same grid child order.
        /// </summary>
        public override IEnumerable<IDataItem> ItemsToPrint()
        {
            foreach (BaseDesignerNode node in _gridNode.GetChildByType<GridColumnsNode>().Children)
			{
				if (node is VariableNode && ((VariableNode)node).UseInCSVImportExport)
				{
					yield return node as IDataItem;
				}
				else if (node is AttributeNode && ((AttributeNode)node).UseInCSVImportExport)
				{
					yield return node as IDataItem;
				}
            }
        }
        #endregion


    }


    public class ImportFromCsvObject : ImportFromCsvAbstractObject
    {

        #region Constructors
		public ImportFromCsvObject(GridNode gridNode) : base(gridNode)
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// The main import object is named after the import procedure, so its name matches what
        /// IImportHelper reports for it.
        /// </summary>
        public override string GeneratedObjectName
        {
            get { return ImportProcedureName; }
        }
        #endregion
    }
}
