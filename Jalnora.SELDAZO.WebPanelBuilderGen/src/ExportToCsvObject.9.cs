/*
 * Supplies the CSV export flavour of a generated object for one grid node, taking its generated
 * name, whether it is generated, and its layout procedure from the grid node's CSV export
 * settings. ItemsToPrint walks the grid's columns node and yields, in column order, only the
 * attribute and variable columns flagged for CSV import and export.
 */
using System.Collections.Generic;

using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Organization;
using Artech.Common.Objects.Properties;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.UserControl;
using Jalnora.SELDAZO.CodeGenerator.Objects;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.Parts;
using Jalnora.SELDAZO.CodeGenerator.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Report;


namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public class ExportToCsvObject : ExportObject
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ExportToCsvObject(GridNode gridNode)
			: base(gridNode)
		{
		}

		public override string GeneratedObjectName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return _gridNode.ExportToCsvGeneratedObjectName; }
		}

		public override bool ShouldBeGenerated
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Whether this object is generated depends only on the grid node's CSV export
				// flag.
				return _gridNode.ExportToCsv;
			}
		}

		public override Jalnora.Genexus.Common.Objects.Procedure LayoutProcedure 
		{ 
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return _gridNode.ExportToCsvLayoutProcedure; 
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override IEnumerable<IDataItem> ItemsToPrint()
		{
			// Because this is an iterator, the columns are read when the caller enumerates the
			// result, not when ItemsToPrint is called.
			foreach (BaseDesignerNode node in _gridNode.GetChildByType<GridColumnsNode>().Children)
			{
				// Columns of any other node type are skipped, as are unflagged ones; with three
				// columns where only one variable is flagged, just that variable is yielded.
				if (node is AttributeNode)
				{
					if ((node as AttributeNode).UseInCSVImportExport)
						yield return node as IDataItem;
				}
				else if (node is VariableNode)
				{
					if ((node as VariableNode).UseInCSVImportExport)
						yield return node as IDataItem;
				}
			}
		}
	}
}
