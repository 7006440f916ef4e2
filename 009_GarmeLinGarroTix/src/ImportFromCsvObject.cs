using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.ImportFromCsv;
using Jalnora.SELDAZO.Common.Report;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.Helpers;
using GarmeLin.K2B.Common.Helpers.Arg_Par;
using GarmeLin.K2B.Common.Item;
using GarmeLin.K2B.Common.Popover;
using GarmeLin.K2B.Common.Report;
using Jalnora.Packages.Patterns;
using Jalnora.Common.Helpers.Structure;
using Jalnora.LanviRa.Utils;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers.Filter;
using GarmeLin.K2B.Common.Events;
using Jalnora.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Common.Helper;
using Jalnora.Packages.Patterns.StandardObjects.WWParts;
using Jalnora.Common.Helpers.Objects;
using Jalnora.Common.Helpers;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Architecture.Common.Engines;
using Jalnora.Packages.Patterns.Types;
using Jalnora.Genexus.Common.CommonUI;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.Summary.Element;
using Jalnora.Common.Collections;
using Jalnora.LanviRa.Utils.Elements;
using Jalnora.Common.Properties;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.SDTDynamicMessage;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.SDT;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using GarmeLin.GarroTix.CommonElements;
using GarmeLin.K2B.Common.SDT.Mappings;
using GarmeLin.K2B.Common.Helpers.ActionGroup;
using Jalnora.SELDAZO.Common.ImportCodeFormatter;
using Jalnora.SELDAZO.Common.ImportCodeFormatter.Import;
using Jalnora.SELDAZO.Common.ImportCodeFormatter.ObjectCode;
using Jalnora.SELDAZO.Common.ImportCodeFormatter.ObjectCodeVisitor;
using Jalnora.Packages.Patterns.WW;
using GarmeLin.K2B.Common.SettingInterfaces;
using GarmeLin.K2B.Common.Events.ModeActions;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Base for the generated import objects. The names and the layout come from the grid's
	/// ImportFromCsv settings, and generation happens only when the ImportFromCsv standard action
	/// is enabled.
	/// </summary>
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

		public override bool ShouldBeGenerated
		{
			get
			{
				return IGridElement.Modes.GenerateStandardAction("ImportFromCsv");
			}
		}

		public override Jalnora.Genexus.Common.Objects.Procedure LayoutProcedure
		{
			get
			{
				return IGridElement.Modes.ImportFromCsvLayoutObject;
			}
		}

		/// <summary>
		/// A grid item is included only if it is marked for CSV import and export and also passes
		/// the base check for items.
		/// </summary>
		protected override bool CanPutITypedItem(IStandardGridItem gridItem)
		{
			return gridItem.IsUsedInCSVImportExport() && CanPutITypedItem((IBaseItem)gridItem);
		}
	}

	/// <summary>
	/// Names the procedure that imports the records.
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
	/// Names the procedure that prepares the import preview.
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
	/// Names the web panel that shows the import preview.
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
