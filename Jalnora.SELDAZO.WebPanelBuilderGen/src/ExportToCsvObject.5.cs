/*
 * Describes the CSV export object built for one grid. Whether it is generated, its name and its
 * layout procedure are all read from the wrapped grid node. The columns it writes are the grid's
 * variable and attribute columns flagged for CSV import/export. Nothing is cached here, so each
 * access reflects the grid's current state.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	#region Using Directives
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
    using Artech.Common.Helpers;
    #endregion
	#endregion


	public class ExportToCsvObject : ExportObject
    {
        #region Constructors
		public ExportToCsvObject(GridNode gridNode) : base(gridNode)
        {
        }
        #endregion

        #region Properties

        public override string GeneratedObjectName
        {
            get { return _gridNode.ExportToCsvGeneratedObjectName; }
        }

        /// <summary>
        /// Generation is switched on or off only by the grid's export-to-CSV flag.
        /// </summary>
        public override bool ShouldBeGenerated
        {
            get { return _gridNode.ExportToCsv; }
        }
        public override Procedure LayoutProcedure
        {
            get { return _gridNode.ExportToCsvLayoutProcedure; }
        }
        #endregion
        #region Override methods
        /// <summary>
        /// This is a lazy iterator: the grid's column list is read only when enumeration starts,
        /// and columns come out in the grid's child order.
        /// </summary>
        public override IEnumerable<IDataItem> ItemsToPrint()
        {
            foreach (BaseDesignerNode node in _gridNode.GetChildByType<GridColumnsNode>().Children)
			{
				// Each column node is checked against its own type's flag, and nodes that are
				// neither variables nor attributes are skipped silently.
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
}
