/*
 * Describes the CSV export object generated for one grid: the grid node given to the constructor
 * decides whether the object is generated, what it is named, which layout procedure it uses and
 * which columns it writes. Each member reads the grid's setting at the moment it is called rather
 * than keeping its own copy, so a change made to the grid shows up on the next read.
 */
using System.Collections;
using System.Collections.Generic;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Types.Naming;
using Jalnora.Genexus.Resources.References;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Components;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Util;
using Jalnora.SELDAZO.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public class ExportToCsvObject : ExportObject
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ExportToCsvObject (GridNode gridNode)
			: base(gridNode)
		{
		}

		public override string GeneratedObjectName
		{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this._gridNode.ExportToCsvGeneratedObjectName;
				
			}
		}

		public override bool ShouldBeGenerated
		{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Generation depends on the grid's ExportToCsv flag and nothing else; when the
				// flag is false no CSV export object is produced for this grid.
				return this._gridNode.ExportToCsv;				
			}
		}
		
		public override Procedure LayoutProcedure
		{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this._gridNode.ExportToCsvLayoutProcedure;		
			}
		}
		
		/// <summary>
		/// The columns are read lazily, only when the result is enumerated. Each child of the
		/// grid's GridColumnsNode is yielded in child order if it is an attribute or variable node
		/// with UseInCSVImportExport set, and any other node type is skipped.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override System.Collections.Generic.IEnumerable<IDataItem> ItemsToPrint ()
		{
			foreach (Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode bcn in this._gridNode.GetChildByType <GridColumnsNode>().Children)
			{
				if (bcn is AttributeNode && (bcn as AttributeNode).UseInCSVImportExport)
					yield return bcn as IDataItem;
				else if(bcn is VariableNode && (bcn as VariableNode).UseInCSVImportExport)
					yield return bcn as IDataItem;
			}
		}
	}
}
