/*
 * Defines the report objects that export a grid's data: a shared base plus two concrete exports.
 * The exports differ in the standard action that enables them, the generated object name and the
 * layout procedure. The base decides which events and items go into the output. It also builds
 * parameters and arguments from the grid's parameters, filter and orders.
 */
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common;
using GarmeLin.GarroTix.Helpers.Parameters_Arguments.Arguments;
using GarmeLin.GarroTix.Helpers.Parameters_Arguments.Parameters;
using Artech.Genexus.Common;
using GarmeLin.SELDAZO.Common.Helpers.Arg_Par;
using GarmeLin.SELDAZO.Common.Item;

namespace GarmeLin.GarroTix
{
	public abstract class ExportObjectBase : BaseReportObject, IBaseReportHelper
	{
		public ExportObjectBase(IGridElement gridElement)
			: base(gridElement)
		{
		}

		public override string UserActivityType
		{
			get { return GridElement.Instance.Settings.Template.ExportUserActivityType; }
		}
		
		protected override bool IncludeEvent(EventElement eventElement)
        {
        	return eventElement.UseInExport;
        }

		/// <summary>
		/// A new arguments helper is built on every read, from the same inputs as the parameters
		/// helper.
		/// </summary>
		public override BaseArguments ArgumentsHelper
		{
			get { return new BaseReportObjectArguments(GridElement.ParametersHelper, GridElement.Filter , GridElement.Orders); }
		}

		public override BaseParameters ParametersHelper
		{
			get { return new ExportObjectParameters(GridElement.ParametersHelper, GridElement.Filter, GridElement.Orders); }
		}

		/// <summary>
		/// Accepts character, varchar, long varchar, numeric, boolean, date and datetime types;
		/// every other type is refused.
		/// </summary>
		protected override bool CanPutITypedItem(IBaseItem typedItem)
		{
			if (typedItem.GetTypeInfo().Type == eDBType.CHARACTER ||
				typedItem.GetTypeInfo().Type == eDBType.VARCHAR ||
				typedItem.GetTypeInfo().Type == eDBType.LONGVARCHAR ||
				typedItem.GetTypeInfo().Type == eDBType.NUMERIC ||
				typedItem.GetTypeInfo().Type == eDBType.BOOLEAN ||
				typedItem.GetTypeInfo().Type == eDBType.DATE ||
				typedItem.GetTypeInfo().Type == eDBType.DATETIME)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// A grid item must be visible, marked for export and of an accepted type.
		/// </summary>
		protected override bool CanPutITypedItem(IStandardGridItem gridItem)
		{
			return gridItem.GetVisible() && gridItem.IsUsedInExport() && this.CanPutITypedItem((IBaseItem)gridItem);
		}
		
		/// <summary>
		/// Returns true at the first item that passes the item check; an empty section gives false.
		/// </summary>
		protected override bool CanPutAnyITypedItem(AttributesInFormSectionElement attributesElement)
		{
			foreach (var item in attributesElement.GetIItems())
			{
				if (this.CanPutITypedItem(item))
				return true;
			}
			return false;
		}
	}

	public class ExportToCsvObject : ExportObjectBase
	{
		public ExportToCsvObject(IGridElement gridElement)
			: base(gridElement)
		{
		}
		
		public override bool ShouldBeGenerated
		{
			// Generated only when the grid's modes enable the ExportToCsv standard action.
			get { return IGridElement.Modes.GenerateStandardAction("ExportToCsv"); }
		}
		
		public override string GeneratedObjectName
		{
			get { return IGridElement.GeneratedExportToCsvObjectName; }
		}

		public override Procedure LayoutProcedure
		{
			get { return IGridElement.Modes.ExportToCsvLayoutObject; }
		}

		/// <summary>
		/// Replaces both the visibility check and the export flag with the CSV import/export flag,
		/// so a hidden item marked for CSV is still exported.
		/// </summary>
		protected override bool CanPutITypedItem(IStandardGridItem gridItem)
		{
			return gridItem.IsUsedInCSVImportExport() && this.CanPutITypedItem((IBaseItem)gridItem);
		}
	}

	public class ExportToExcelObject : ExportObjectBase
	{
		public ExportToExcelObject(IGridElement gridElement)
			: base(gridElement)
		{
		}
		
		public override bool ShouldBeGenerated
		{
			// Generated only when the grid's modes enable the Export standard action.
			get { return IGridElement.Modes.GenerateStandardAction("Export"); }
		}
		
		public override string GeneratedObjectName
		{
			get { return IGridElement.GeneratedExportObjectName; }
		}

		public override Procedure LayoutProcedure
		{
			get { return IGridElement.Modes.ExportLayout; }
		}
	}
}
