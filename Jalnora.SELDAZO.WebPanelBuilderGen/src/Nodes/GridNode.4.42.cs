/*
 * Builds generated event and initialization code for a grid node as text, one statement per
 * AppendLine call into a StringBuilder. Two private helpers emit code that fills collection
 * variables describing the grid's columns for the filters and order-by user controls, and each
 * emits nothing when its control is not generated. The export event wraps a call to a generated
 * export object whose argument list comes from GetExportParameters layered on
 * GetReportBaseParameters, so the order of the appends there sets the argument order of the
 * emitted Call. The order-by click handler copies the selected order and then refreshes or repages
 * the grid according to the grid type and a designer setting. Event generators return null when
 * their feature is off.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System.Linq;
	using System.Text;
	using System.Xml.Serialization;
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Architecture.Common.Services;
	using Jalnora.Common.Collections;
	using Jalnora.Common.Helpers.Structure;
	using Jalnora.Common.Properties;
	using Jalnora.Common.Services.Module;
	using Jalnora.Genexus.Common.Objects;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.Controls.Design;
	using Jalnora.SELDAZO.Common.FilterParser;
	using Jalnora.SELDAZO.Common.Logging;
	using Jalnora.SELDAZO.Common.Variables;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Generator.Code;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using Jalnora.SELDAZO.WebPanelBuilderGen.UserControls;
	using Jalnora.Udm.Framework;
	using Jalnora.Udm.Framework.Models;
	using LanviRa.Resources;

	#region [ Control Metadata ]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("GridFiltersUC", ControlType_Enum.FormControl, ControlVisibilityType_Enum.PublicAndProtected, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.FormControl, ControlVisibilityType_Enum.PublicAndProtected, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.FormControl, ControlVisibilityType_Enum.PublicAndProtected, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.FormControl, ControlVisibilityType_Enum.PublicAndProtected, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.FormControl, ControlVisibilityType_Enum.PublicAndProtected, "OrderByUC_{InternalName}", false)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.PublicAndProtected, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.PublicAndProtected, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.PublicAndProtected, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.PublicAndProtected, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.PublicAndProtected, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.PublicAndProtected, "GridColumn_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.PublicAndProtected, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.PublicAndProtected, "GridOrder_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.FormControl, ControlVisibilityType_Enum.PublicAndProtected, "Export_{InternalName}", false)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicAndProtected, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicAndProtected, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicAndProtected, "'E_SelectColumns({InternalName})'", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.PublicAndProtected, "GridOrders_{InternalName}", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicAndProtected, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicAndProtected, "{InternalName}.OnLineActivate", true)]

	#endregion

	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendGridFiltersUCInitializationCode(StringBuilder sb)
		{
			// Without column filters no code is emitted, so the filters control gets no column
			// list.
			if (!GridContainsColumnFilters())
				return;

			var filters = GetChildByType<FiltersNode>();
			AppendLine(sb, $"{This["GridFiltersUC"]}.GridControlName = {This["Grid"]}.InternalName");

			AppendLine(sb, $"&{This["GridColumns"]} = new()");
			// The index is incremented before use, so the first column is 1.
			int columnIndex = 0;
			// The related-attributes folder is excluded, so it takes no index and gets no item.
			var columns = GetChildByType<GridColumnsNode>().Where(x => !(x is GridColumnRelatedAttributesFolderNode));
			foreach (IGridItem column in columns)
			{
				columnIndex++;

				// The shared item variable starts from a new instance on each pass rather than
				// keeping the previous column's values.
				AppendLine(sb, $"&{This["GridColumn"]} = new()");
				AppendLine(sb, $"&{This["GridColumn"]}.ColumnFilterSectionInternalName = {column.ColumnFilterSectionInternalName}.InternalName");
				AppendLine(sb, $"&{This["GridColumn"]}.GridColumnIndex = {columnIndex}");
				// The boolean is interpolated directly, so the emitted code reads True or False.
				AppendLine(sb, $"&{This["GridColumn"]}.ContainsActiveFilter = {filters.IsFilterSelectionVariable(column)}");

				AppendLine(sb, $"&{This["GridColumns"]}.Add(&{This["GridColumn"]})");
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendOrderByUCInitializationCode(StringBuilder sb)
		{
			if (!ShouldGenerateOrderByUserControl())
				return;

			AppendLine(sb, $"{This["OrderByUC"]}.GridControlName = {This["Grid"]}.InternalName");

			AppendLine(sb, $"&{This["GridOrders"]} = new()");
			int columnIndex = 0;
			foreach (var column in GetChildByType<GridColumnsNode>())
			{
				// -1 is FindIndex's not-found result; it is emitted as is when a column has only
				// one direction.
				int ascendingColumnIndex = -1;
				int descendingColumnIndex = -1;
				if (column is AttributeNode attr)
				{
					var attribute = attr;
					// Only order options with exactly one attribute reference, equal to this
					// column's attribute, can match, so multi-attribute orders never match. The
					// result is a zero-based position in the order options list.
					ascendingColumnIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(x => x.AttributeReferences.Count == 1 && x.AttributeReferences.First() == attribute.AttributeInformation && x.Direction == OrderOption.OrderDirection.Ascending);
					descendingColumnIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(x => x.AttributeReferences.Count == 1 && x.AttributeReferences.First() == attribute.AttributeInformation && x.Direction == OrderOption.OrderDirection.Descending);
				}
				else if (column is VariableNode variable && variable.Variable != null)
				{
					// Variable columns with no Variable keep both indexes at -1 and are skipped
					// below.
					ascendingColumnIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(x => x.VariableReferences.Count == 1 && x.VariableReferences.First() == variable.Variable && x.Direction == OrderOption.OrderDirection.Ascending);
					descendingColumnIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(x => x.VariableReferences.Count == 1 && x.VariableReferences.First() == variable.Variable && x.Direction == OrderOption.OrderDirection.Descending);
				}

				if (ascendingColumnIndex == -1 && descendingColumnIndex == -1)
					continue;

				// The counter advances only for columns that have an order, so GridColumnIndex is
				// a 1-based position among orderable columns, not among all columns. Example:
				// columns A with no order and B with ascending at 0 and descending at 1 yield one
				// item: AscendingOrder 0, DescendingOrder 1, GridColumnIndex 1. Unlike the filters
				// helper, the related-attributes folder is not filtered out here.
				columnIndex++;

				AppendLine(sb, $"&{This["GridOrder"]} = new()");
				AppendLine(sb, $"&{This["GridOrder"]}.AscendingOrder = {ascendingColumnIndex}");
				AppendLine(sb, $"&{This["GridOrder"]}.DescendingOrder = {descendingColumnIndex}");
				AppendLine(sb, $"&{This["GridOrder"]}.GridColumnIndex = {columnIndex}");

				AppendLine(sb, $"&{This["GridOrders"]}.Add(&{This["GridOrder"]})");
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ExportEvent")]
		public string GenerateExportEvent()
		{
			if (!ShouldGenerateExport())
				return null;

			StringBuilder sb = new StringBuilder();
			// Records whether an If was opened, so the matching EndIf is written after everything
			// else.
			bool exportAlreadyExecuted = false;
			if (ExportGenerator.GetIsConditional())
			{
				AppendLine(sb, $"If {ExportGenerator.GetConditionalCondition()}");
				exportAlreadyExecuted = true;
			}

			// The name of the generated export object is read from the part's descriptor.
			string generatedExportObjectName = (((FormDesignerPart)This).Descriptor as IExternalObjectDescriptor).GeneratedExportObjectName;
			AppendLine(sb, $"{generatedExportObjectName}.Call({GetExportParameters()})");

			// In this mode the export hands back a file name and an error message through the two
			// extra arguments; a non-empty file name is opened with Link, otherwise the error
			// message is shown.
			if (!ExportGenerator.GetGenerateReportToWebPanelCode())
			{
				AppendLine(sb, $"If &{ExcelFileName} <> ''");
				AppendLine(sb, $"Link(&{ExcelFileName})");
				AppendLine(sb, "Else");
				AppendLine(sb, $"msg(&{ErrorMesasge})");
				AppendLine(sb, "EndIf");
			}

			if (exportAlreadyExecuted)
				AppendLine(sb, "EndIf");

			return sb.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetExportParameters()
		{
			BaseCollection<string> parameters = GetReportBaseParameters();
			// These two arguments follow the filter and order arguments, and are added only in the
			// mode where the export event reads them back.
			if (!ExportGenerator.GetGenerateReportToWebPanelCode())
			{
				parameters.Add("&" + ExcelFileName);
				parameters.Add("&" + ErrorMesasge);
			}

			// An empty list gives an empty string, so the call is emitted with no arguments.
			if (parameters.Count > 0)
				return string.Join(", ", parameters);
			else
				return string.Empty;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public BaseCollection<string> GetReportBaseParameters()
		{
			BaseCollection<string> parameters = new();
			// Filter arguments are added only when a filters node exists, and the generic filter
			// variable follows them.
			if (FiltersNode != null)
			{
				FilterHelper.AddFilterRelatedArguments(((IGrid)this).FilterAttributes, parameters, false);
				if (FiltersNode.ShouldIncludeGenericFilter())
					parameters.Add("&" + ((IGrid)this).GenericFilterVariableName);
			}

			// The order variable is added as OrderByVariableName returns it, with no & added,
			// unlike the other variables in this list.
			if (HasOrderSelection)
				parameters.Add($"{OrderByVariableName}");

			return parameters;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer(nameof(OrderByUCClick))]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			if (!ShouldGenerateOrderByUserControl())
				return null;
			StringBuilder sb = new StringBuilder();
			// The selected order is copied into the variable that drives the grid's ordering.
			AppendLine(sb, $"&{OrderedBy} = &{SelectedOrderBy}");
			// The settings copy is written only when both conditions hold.
			if (HasOrderSelection && ShouldGenerateOrderByUI())
			{
				AppendLine(sb, $"&{GridSettingsOrderedBy} = &{OrderedBy}");
			}

			GridType_Enum gridType = GridType;
			var settingsProps = ((FormDesignerPart)This).GetSettingsProperties<WebPanelDesignerSettings>();
			switch (gridType)
			{
				// default(GridType_Enum) is the enum's zero value; since duplicate case labels do
				// not compile, it is none of the other members listed in this switch.
				case default(GridType_Enum):
				case GridType_Enum.WithoutBaseTable:
				case GridType_Enum.DataProviderGrid:
					// For these grid types the first page is reached by setting the page variable
					// to 1 before the refresh.
					if (settingsProps.OrderByGenerator == "GoToFirstPage")
					{
						AppendLine(sb, $"&{CurrentPage} = 1");
					}
					AppendLine(sb, $"{This["Grid"]}.Refresh()");
					break;
				case GridType_Enum.WithBaseTable:
				case GridType_Enum.SDTGrid:
					// These grid types use the grid's own FirstPage() instead of a page variable.
					if (settingsProps.OrderByGenerator == "GoToFirstPage")
						AppendLine(sb, $"{This["Grid"]}.FirstPage()");
					else
						AppendLine(sb, $"{This["Grid"]}.Refresh()");
					break;
				// Any other grid type only refreshes, whatever the setting.
				default:
					AppendLine(sb, $"{This["Grid"]}.Refresh()");
					break;
			}

			return sb.ToString();
		}
	}
}
