/*
 * Shared base for a grid's CSV import objects: it gates generation on the grid's
 * ImportFromCsvEnabled flag, takes its layout procedure from the grid, and exposes through
 * IImportHelper the names of the import procedure, its preview procedure and its preview web
 * panel. Subclasses such as ImportFromCsvObject choose which of these names the generated object
 * takes.
 */
using System.Collections;
using System.Collections.Generic;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Types.Naming;
using Jalnora.Genexus.Resources.References;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Components;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Util;
using Jalnora.SELDAZO.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public abstract class ImportFromCsvAbstractObject : ExportObject, IImportHelper	
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ImportFromCsvAbstractObject (GridNode gridNode)
			: base(gridNode)
		{
		}
		
		/// <summary>
		/// Like the other two name properties, this is read from the grid on each access, so it
		/// matches whatever name the grid holds at that moment.
		/// </summary>
		public string ImportProcedureName 
		{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return this._gridNode.ImportFromCsvGeneratedObjectName; }
		}
		
		public string ImportPreviewProcedureName 
		{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return this._gridNode.ImportFromCsvPreviewGeneratedObjectName; }
		}
		
		public string ImportPreviewWebPanelName 
		{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return this._gridNode.ImportFromCsvPreviewPanelGeneratedObjectName; }
		}
		
		public override bool ShouldBeGenerated
		{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// With this flag off, ShouldBeGenerated is false for this object and for every
				// subclass that does not override it.
				return this._gridNode.ImportFromCsvEnabled;				
			}
		}
		
		public override Procedure LayoutProcedure
		{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this._gridNode.ImportFromCsvLayoutProcedure;		
			}
		}
		
		/// <summary>
		/// Uses the same filter and the same order as the export object's column list, so import
		/// and export work over an identical set of columns. Only attribute and variable nodes
		/// flagged UseInCSVImportExport are yielded, and they are read lazily when the result is
		/// enumerated.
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
