/*
 * Emits generated script text for a grid by appending lines to StringBuilder instances.
 * AppendGridStartEventCode writes the base grid start code first, then the filters user control
 * setup, then the order-by user control setup. GenerateExportEvent builds the export event body,
 * and its argument list comes from GetExportParameters. GetExportParameters extends
 * GetReportBaseParameters with the Excel file name and error message variables. The filter,
 * order-by and export generators write nothing, or return null, when their feature is not enabled
 * for this grid.
 */
using System;
using System.Text;
using System.Linq;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("GridFiltersUC", ControlType_Enum.Single, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Single, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Single, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Single, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Single, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Single, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.UserControlsCode, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			// The base start code is appended first, so its statements come before the filter and
			// order-by initialization in the emitted event.
			base.AppendGridStartEventCode(sb);
			AppendGridFiltersUCInitializationCode(sb);
			AppendOrderByUCInitializationCode(sb);
		}

		private void AppendGridFiltersUCInitializationCode(StringBuilder sb)
		{
			// Without column filters nothing is emitted, and the FiltersNode child is never looked
			// up.
			if (!GridContainsColumnFilters())
			{
				return;
			}
			FiltersNode child = GetChildByType<FiltersNode>();
			sb.AppendLine(base.GridFiltersUC + ".GridControlName = " + base.Grid + ".InternalName");
			sb.AppendLine("&" + base.GridColumns + " = new()");
			// This counter gives a 1-based GridColumnIndex. It is incremented only for columns
			// that pass ShouldGenerate, so skipped columns leave no gaps. For example, with three
			// columns where the second is not generated, the indices written are 1 and 2.
			int num = 0;
			foreach (IGridItem gridItem in from node in GetChildByType<GridColumnsNode>()
				where node.ShouldGenerate()
				select node)
			{
				num++;
				sb.AppendLine("&" + base.GridColumn + " = new()");
				sb.AppendLine("&" + base.GridColumn + ".ColumnFilterSectionInternalName = " + gridItem.InternalName + ".InternalName");
				sb.AppendLine(string.Format("&{0}.GridColumnIndex = {1}", base.GridColumn, num));
				// The value assigned is the expression text that the FiltersNode returns for this
				// column, written straight into the generated script.
				sb.AppendLine("&" + base.GridColumn + ".ContainsActiveFilter = " + child.GetFilterParameterWithSortedScope(gridItem));
				sb.AppendLine("&" + base.GridColumns + ".Add(&" + base.GridColumn + ")");
			}
		}

		private void AppendOrderByUCInitializationCode(StringBuilder sb)
		{
			if (!ShouldGenerateOrderByUserControl())
			{
				return;
			}
			sb.AppendLine(base.OrderByUC + ".GridControlName = " + base.Grid + ".InternalName");
			sb.AppendLine("&" + base.GridOrders + " = new()");
			// Here the index counts only columns that have a matching order option. With columns A
			// (ordered), B (unordered) and C (ordered), A gets GridColumnIndex 1 and C gets 2.
			int num = 0;
			foreach (BaseDesignerNode current in GetChildByType<GridColumnsNode>())
			{
				// -1 is the not-found result of FindIndex. It stays in place when the column is
				// neither an attribute nor a variable, or when no option refers to it.
				int num2 = -1;
				int num3 = -1;
				if (current is AttributeNode)
				{
					AttributeNode attribute = current as AttributeNode;
					// The position is found by searching GecyviLorptions() for the first option
					// whose Attribute is this column node.
					num2 = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((OrderOption getOption) => getOption.Attribute == attribute);
					num3 = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((OrderOption getOption) => getOption.Attribute == attribute);
				}
				else if (current is VariableNode)
				{
					VariableNode variable = current as VariableNode;
					if (variable != null)
					{
						// Variable columns are matched the same way, through each option's
						// Variable reference.
						num2 = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((OrderOption getOption) => getOption.Variable == variable);
						num3 = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((OrderOption getOption) => getOption.Variable == variable);
					}
				}
				// A column with no matching option gets no GridOrder entry and does not advance
				// the index.
				if (num2 == -1 && num3 == -1)
				{
					continue;
				}
				num++;
				sb.AppendLine("&" + base.GridOrder + " = new()");
				sb.AppendLine(string.Format("&{0}.AscendingOrder = {1}", base.GridOrder, num2));
				sb.AppendLine(string.Format("&{0}.DescendingOrder = {1}", base.GridOrder, num3));
				sb.AppendLine(string.Format("&{0}.GridColumnIndex = {1}", base.GridOrder, num));
				sb.AppendLine("&" + base.GridOrders + ".Add(&" + base.GridOrder + ")");
			}
		}

		[BaseDesignerNodeMethodImplementer("ExportEvent")]
		public string GenerateExportEvent()
		{
			// A null result means no export event body is produced for this grid.
			if (!ShouldGenerateExport())
			{
				return null;
			}
			StringBuilder stringBuilder = new StringBuilder();
			bool flag = false;
			// When the export depends on the control node, the whole body is wrapped in an If on
			// the generator's method call. The flag records that the matching EndIf must be closed
			// at the end.
			if (ExportGenerator.IsControlNodeDependent())
			{
				stringBuilder.AppendLine("If " + ExportGenerator.GetMethodCall());
				flag = true;
			}
			string text = GeneratorNodeHelper.GetExportControlHelper(ParentObject).GeneratedExportObjectName;
			// GetExportParameters returns a leading ", " so it can follow other arguments.
			// TrimStart strips that prefix here, so ", &a, &b" becomes "&a, &b", and an empty
			// result gives an empty argument list.
			stringBuilder.AppendLine(text + ".Call(" + GetExportParameters().TrimStart(',', ' ') + ")");
			if (!ExportGenerator.GeneratesSpecificEvents())
			{
				stringBuilder.AppendLine("If &" + base.ExcelFileName + " <> ''");
				stringBuilder.AppendLine("Link(&" + base.ExcelFileName + ")");
				stringBuilder.AppendLine("Else");
				stringBuilder.AppendLine("msg(&" + base.ErrorMesasge + ")");
				stringBuilder.AppendLine("EndIf");
			}
			if (flag)
			{
				stringBuilder.AppendLine("EndIf");
			}
			return stringBuilder.ToString();
		}

		public string GetExportParameters()
		{
			// The argument order is: filter arguments, the generic filter variable, the order-by
			// variable, and finally the Excel file name and error message.
			BaseCollection<string> baseCollection = GetReportBaseParameters();
			if (!ExportGenerator.GeneratesSpecificEvents())
			{
				// These two variables are added only in the same case where GenerateExportEvent
				// emits the Link/msg block that reads them.
				baseCollection.Add("&" + base.ExcelFileName);
				baseCollection.Add("&" + base.ErrorMesasge);
			}
			// With no parameters an empty string is returned, so callers append nothing rather
			// than a stray comma.
			if (baseCollection.Count > 0)
			{
				return ", " + baseCollection.CommaSeparatedList();
			}
			return string.Empty;
		}

		public BaseCollection<string> GetReportBaseParameters()
		{
			BaseCollection<string> baseCollection = new BaseCollection<string>();
			// Filter-related arguments, including the generic filter variable, are added only when
			// a FiltersNode exists.
			if (FiltersNode != null)
			{
				FilterHelper.AddFilterRelatedArguments(((IGrid)this).FilterAttributes, baseCollection, false);
				if (FiltersNode.ShouldIncludeGenericFilter())
				{
					baseCollection.Add("&" + ((IGrid)this).GenericFilterVariableName);
				}
			}
			if (HasOrderSelection)
			{
				// The order selection variable name is added as returned by OrderByVariableName.
				baseCollection.Add(OrderByVariableName);
			}
			return baseCollection;
		}
	}
}
