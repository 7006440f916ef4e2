/*
 * Concrete CSV import object for a grid: it inherits the generation flag, the layout procedure and
 * the column list from ImportFromCsvAbstractObject and only fixes the name of the object it
 * generates.
 */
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
	public class ImportFromCsvObject : ImportFromCsvAbstractObject
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ImportFromCsvObject (GridNode gridNode)
			: base(gridNode)
		{
		}

		/// <summary>
		/// Takes the import procedure's name, so this object stands for the import procedure itself
		/// and not for its preview procedure or its preview web panel.
		/// </summary>
		public override string GeneratedObjectName 
		{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return ImportProcedureName; }
		}
	}
}
