/*
 * Generates the source text for a grid node in a web panel. One part is the grid start-event lines
 * that fill the column-filter and order-by user controls with per-column data. The other is the
 * export event that calls the generated export object. AppendGridStartEventCode writes the base
 * start code first, then the filter block, then the order-by block, all into one StringBuilder.
 * Variable and control names come from GetVariableName and GetControlName, using the keys declared
 * in the class attributes. GenerateExportEvent gets its argument list from GetExportParameters,
 * which extends GetReportBaseParameters.
 */
using System.Linq;
using System.Text;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[MethodDef("HideShowColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Expression, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Expression, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Expression, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("OrderByUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
	[MethodDef("ExportEvent", MethodType_Enum.Expression, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Expression, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{

		// Without an OrdersNode the result is false. Outside a transaction editor the result is
		// true. In a transaction editor with EditLevelOnTheFly off, the result is true only if
		// some order option matches a grid attribute or grid variable.
		internal bool ShouldGenerateOrderByUserControl()
		{
			WebPanelDesignerSettings settings;
			OrdersNode ordersNode = GetChildByType<OrdersNode>();
			if (ordersNode != null)
			{
				if (FormDesignerUtils.IsEditorForTransaction(this.FormDesignerPart.GetModelObject() as WebFormNode))
				{
					settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					// When EditLevelOnTheFly is on, no branch returns, so control falls through to
					// the final false.
					if (!settings.EditLevelOnTheFly)
						return ordersNode.GecyviLorptions().Any(or => GridAttributes.Any(@or.MatchesGridAttribute) || GridVariables.Any(@or.MatchesGridVariable));
				}
				else
					return true;
			}

			return false;
		}

		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			base.AppendGridStartEventCode(sb);
			// The filter block is emitted before the order-by block, so the generated start event
			// fills the filters control first.
			AppendGridFiltersUCInitializationCode(sb);
			AppendOrderByUCInitializationCode(sb);
		}

		private void AppendGridFiltersUCInitializationCode(StringBuilder sb)
		{
			if (GridContainsColumnFilters())
			{
				FiltersNode fn = GetChildByType<FiltersNode>();
				sb.AppendLineTab(string.Concat(GetControlName("GridFiltersUC"), ".GridControlName = ", GetControlName("Grid"), ".InternalName"));
				sb.AppendLineTab(string.Concat("&", GetVariableName("GridColumns"), " = new()"));
				// i counts only the columns that pass the filter check, so GridColumnIndex is
				// 1-based among included columns, not among all grid children.
				int i = 0;

				// Example: columns A, B and C where B is excluded by ShouldIncludeGridItem give A
				// index 1 and C index 2.
				foreach (IGridItem column in GetChildByType<GridColumnsNode>().Children.Where(c => c is IGridItem && fn.ShouldIncludeGridItem((IGridItem)c)))
				{
					i++;
					sb.AppendLineTab(string.Concat("&", GetVariableName("GridColumn"), " = new()"));
					sb.AppendLineTab(string.Concat("&", GetVariableName("GridColumn"), ".ColumnFilterSectionInternalName = ", column.ColumnFilterSectionVariableName, ".InternalName"));
					sb.AppendLineTab(string.Format("&{0}.GridColumnIndex = {1}", GetVariableName("GridColumn"), i));
					sb.AppendLineTab(string.Concat("&", GetVariableName("GridColumn"), ".ContainsActiveFilter = ", fn.GetFilterVariableName(column)));
					sb.AppendLineTab(string.Concat("&", GetVariableName("GridColumns"), ".Add(&", GetVariableName("GridColumn"), ")"));
				}
			}
		}

		private void AppendOrderByUCInitializationCode(StringBuilder sb)
		{
			if (ShouldGenerateOrderByUserControl())
			{
				sb.AppendLineTab(string.Concat(GetControlName("OrderByUC"), ".GridControlName = ", GetControlName("Grid"), ".InternalName"));
				sb.AppendLineTab(string.Concat("&", GetVariableName("GridOrders"), " = new()"));
				
				// This count gives a 1-based index among the columns that appear in at least one
				// order option.
				int numRealGridColums = 0;
				foreach (BaseDesignerNode child in GetChildByType<GridColumnsNode>().Children)
				{
					// -1 means the column has no ascending or descending order option; it is the
					// same value FindIndex returns when nothing matches.
					int indexAsc = -1;
					int indexDesc = -1;
					if (child is AttributeNode)
					{
						AttributeNode att = child as AttributeNode;
						// Both indexes are 0-based positions in GecyviLorptions(). Each takes the
						// first option whose ascending or descending attribute is this column.
						indexAsc = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.Attribute == att);
						indexDesc = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.DescendingAttribute == att);
					}
					else if (child is VariableNode)
					{
						VariableNode var = child as VariableNode;
						indexAsc = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.Variable == var);
						indexDesc = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.DescendingVariable == var);
					}

					// Columns with neither an ascending nor a descending order are skipped and do
					// not advance numRealGridColums.
					if (indexAsc != -1 || indexDesc != -1)
					{
						numRealGridColums++;
						sb.AppendLineTab(string.Concat("&", GetVariableName("GridOrder"), " = new()"));
						sb.AppendLineTab(string.Format("&{0}.AscendingOrder = {1}", GetVariableName("GridOrder"), indexAsc));
						sb.AppendLineTab(string.Format("&{0}.DescendingOrder = {1}", GetVariableName("GridOrder"), indexDesc));
						// Example: options [0: Name ascending, 1: Date descending] with columns
						// Id, Name and Date. Id is skipped. Name gets Asc 0, Desc -1, index 1.
						// Date gets Asc -1, Desc 1, index 2.
						sb.AppendLineTab(string.Format("&{0}.GridColumnIndex = {1}", GetVariableName("GridOrder"), numRealGridColums));
						sb.AppendLineTab(string.Concat("&", GetVariableName("GridOrders"), ".Add(&", GetVariableName("GridOrder"), ")"));
					}
				}
			}
		}

		[BaseDesignerNodeMethodImplementerAttribute("ExportEvent")]
		public string GenerateExportEvent()
		{
			StringBuilder sb;
			// A null return means no export event code is produced for this grid.
			if (ShouldGenerateExport())
			{
				sb = new StringBuilder();
			}
			else
				return null;

			bool wasExportIfCreated = false;
			// When Excel export is enabled, the call and its result handling are wrapped in an If
			// on the export-to-Excel variable, and the matching EndIf is written at the end.
			if (this.ExportGenerator.ExportToExcel)
			{
				sb.AppendLineTab("If " + this.ExportGenerator.ExportToExcelVariable.Name);
				wasExportIfCreated = true;
			}

			string webPanelName = (string)this.FormNode.GetNameSpacedObjectDescriptor(GeneratedExportObjectName);
			sb.AppendLineTab(string.Concat(webPanelName, ".Call(", GetExportParameters(), ")"));

			// Only non-JSON export passes the file-name and error variables. The generated code
			// opens the link when the file name is non-empty and otherwise shows the error
			// message.
			if (!this.ExportGenerator.ExportToJSON)
			{
				sb.AppendLineTab(string.Concat("If &", GetVariableName("ExcelFileName"), " <> ''"));
				sb.AppendLineTab(string.Concat("Link(&", GetVariableName("ExcelFileName"), ")"));
				sb.AppendLineTab("Else");
				sb.AppendLineTab(string.Concat("msg(&", GetVariableName("ErrorMesasge"), ")"));
				sb.AppendLineTab("EndIf");
			}

			// This EndIf closes the outer If only when one was opened, so the emitted If and EndIf
			// lines stay paired.
			if (wasExportIfCreated)
				sb.AppendLineTab("EndIf");

			return sb.ToString();
		}

		public string GetExportParameters()
		{
			// The Excel file-name and error variables are appended after the base filter and order
			// arguments, matching the order of the Call arguments emitted by GenerateExportEvent.
			BaseCollection<string> parameters = GetReportBaseParameters();
			if (!this.ExportGenerator.ExportToJSON)
			{
				parameters.Add(string.Concat("&", GetVariableName("ExcelFileName")));
				parameters.Add(string.Concat("&", GetVariableName("ErrorMesasge")));
			}

			// An empty list yields an empty string, so the generated call becomes "Name.Call()".
			if (parameters.Count > 0)
				return string.Join(", ", parameters.ToArray());
			else
				return string.Empty;
		}

		public BaseCollection<string> GetReportBaseParameters()
		{
			BaseCollection<string> parameters = new BaseCollection<string>();
			// Filter arguments are added first, then the generic filter variable, then the
			// order-by variable. That sequence is the argument order in the emitted call.
			if (FiltersNode != null)
			{
				FilterHelper.AddFilterRelatedArguments(((IGrid)this).FilterAttributes, parameters, false);
				if (FiltersNode.ShouldIncludeGenericFilter())
				{
					parameters.Add("&" + ((IGrid)this).GenericFilterVariableName);
				}
			}
			// OrderByVariableName is added as given, without the "&" prefix that this method adds
			// to the generic filter variable.
			if (HasOrderSelection)
				parameters.Add(OrderByVariableName);
			return parameters;
		}
	}
}
