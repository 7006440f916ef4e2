/*
 * Defines three generated objects for importing a grid from CSV: the import procedure, the preview
 * procedure and the preview web panel. Their shared abstract base reads the generated names from
 * the grid's ImportFromCsvInfo, the generation flag and the layout procedure from its Modes, and
 * limits the items to those used in CSV import/export. Each subclass only chooses which of the
 * three names it reports as GeneratedObjectName.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Report;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers.Arg_Par;
using GarmeLin.SELDAZO.Common.Item;
using Artech.Packages.Patterns;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Helpers;
using Artech.Common.Helpers;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Common.Framework.Commands;
using GarmeLin.SELDAZO.Common.CommonElements;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using GarmeLin.SELDAZO.Common.SettingInterfaces;

namespace GarmeLin.GarroTix
{
	public abstract class ImportFromCsvAbstractObject : ExportObjectBase, IImportHelper
	{
		public ImportFromCsvAbstractObject(IGridElement gridElement) : base(gridElement) { }

		public string ImportProcedureName
		{
			get
			{
				return IGridElement.ImportFromCsvInfo.GeneratedObjectName;
			}
		}

		public string ImportPreviewProcedureName
		{
			get
			{
				return IGridElement.ImportFromCsvInfo.GeneratedPreviewObjectName;
			}
		}

		public string ImportPreviewWebPanelName
		{
			get
			{
				return IGridElement.ImportFromCsvInfo.GeneratedPreviewPanelObjectName;
			}
		}

		/// <summary>
		/// All three objects are generated together, only when the grid's modes generate the
		/// "ImportFromCsv" standard action.
		/// </summary>
		public override bool ShouldBeGenerated
		{
			get
			{
				return IGridElement.Modes.GenerateStandardAction("ImportFromCsv");
			}
		}

		public override Artech.Genexus.Common.Objects.Procedure LayoutProcedure
		{
			get
			{
				return IGridElement.Modes.ImportFromCsvLayoutObject;
			}
		}

		protected override bool CanPutITypedItem(IStandardGridItem gridItem)
		{
			// The cast makes overload resolution call the IBaseItem overload rather than this
			// method again, so an item needs both the CSV flag and the base check.
			return gridItem.IsUsedInCSVImportExport() && CanPutITypedItem((IBaseItem)gridItem);
		}
	}

	/// <summary>
	/// Reports the import procedure's name.
	/// </summary>
	public class ImportFromCsvObject : ImportFromCsvAbstractObject
	{
		public ImportFromCsvObject(IGridElement gridElement) : base(gridElement) { }

		public override string GeneratedObjectName
		{
			get
			{
				return this.ImportProcedureName;
			}
		}
	}

	/// <summary>
	/// Reports the preview procedure's name.
	/// </summary>
	public class ImportFromCsvPreviewObject : ImportFromCsvAbstractObject
	{
		public ImportFromCsvPreviewObject(IGridElement gridElement) : base(gridElement) { }

		public override string GeneratedObjectName
		{
			get
			{
				return this.ImportPreviewProcedureName;
			}
		}
	}

	/// <summary>
	/// Reports the preview web panel's name.
	/// </summary>
	public class ImportFromCsvPreviewPanelObject : ImportFromCsvAbstractObject
	{
		public ImportFromCsvPreviewPanelObject(IGridElement gridElement) : base(gridElement) { }

		public override string GeneratedObjectName
		{
			get
			{
				return this.ImportPreviewWebPanelName;
			}
		}
	}
}
