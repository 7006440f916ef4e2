/*
 * Generates the source text for a grid node in a web panel designer. The class attributes declare
 * the variables, controls and event or subroutine methods the grid needs. Methods tagged with
 * BaseDesignerNodeMethodImplementer supply the bodies for ExportEvent and OrderByUCClick.
 * ShouldGenerateOrderByUserControl gates both the order-by setup appended to the grid start event
 * and the OrderByUC click handler, so both are emitted or neither is. The export event calls the
 * generated export object, passing parameters built from filters, the order selection and the
 * file-name and error variables.
 */
using System.Linq;
using System.Text;
using Jalnora.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using static Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseGridNode;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The {InternalName} placeholder in each generated name ties that variable, control or method
	// to this grid's internal name.
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[ControlDef("OrderByUC", ControlType_Enum.Exists, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Exists, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Exists, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Exists, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons),
		InternalNameVisible = true, InternalNameDescription = "Name",
		CaptionProperties = "InternalName")]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// Returns true only when all of these hold: the design target is a WebFormNode, the
		// ColumnsOrderedBy setting is non-empty, an enabled OrdersNode child exists, and at least
		// one GecyviLorptions entry has a non-null Name. That Name must also match a grid
		// attribute or a grid variable.
		internal bool ShouldGenerateOrderByUserControl()
		{
			var settings = ((FormDesignerPart)GetWAMKnowledgeBase()).GetSettingsProperties<WebPanelDesignerSettings>();
			OrdersNode ordersNode = GetChildByType<OrdersNode>();
			if (GetWAMKnowledgeBase().DesignTarget is WebFormNode && !string.IsNullOrEmpty(settings.ColumnsOrderedBy) && ordersNode != null && ordersNode.Enabled)
			{
				// For example, an order named CustomerName gives true if CustomerName is a grid
				// attribute. Orders whose names match no grid attribute or variable give false.
				return ordersNode.GecyviLorptions().Any(or => or.Name != null && (GridAttributes.Any(att => att.Name == or.Name) || GridVariables.Any(va => va.Name == or.Name)));
			}
			return false;
		}

		// The base start-event code is written first, so the order-by setup follows it. When the
		// order-by control is not generated, only the base output remains.
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			base.AppendGridStartEventCode(sb);
			if (!ShouldGenerateOrderByUserControl())
			{
				return;
			}
			sb.AppendLine();
			OpenDirective(sb, $"{GetFullyQualifiedName("OrderByUC")}.GridControlName = {GetFullyQualifiedName("Grid")}.InternalName");
			OpenDirective(sb, $"&{Var("GridOrders")} = new()");
			// Only columns that have at least one order increase index, and the increment happens
			// before use. GridColumnIndex is therefore 1-based among ordered columns. With columns
			// A (no order), B and C (both ordered), B gets 1 and C gets 2.
			int index = 0;
			foreach (BaseDesignerNode node in GetChildByType<GridColumnsNode>())
			{
				// FindIndex returns the 0-based position in GecyviLorptions, or -1 when no entry
				// matches. For orders [B asc, B desc], column B gets ascIndex 0 and descIndex 1.
				int ascIndex = -1;
				int descIndex = -1;

				if (node is AttributeNode)
				{
					AttributeNode attNode = node as AttributeNode;
					// The OrdersNode child is not null-checked here because
					// ShouldGenerateOrderByUserControl has already required it to exist.
					ascIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(
						or => or.Name == attNode.GetPropertyValueStr(AttributeProperty.Name) && !or.Descending);
					descIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(
						or => or.Name == attNode.GetPropertyValueStr(AttributeProperty.Name) && or.Descending);
				}
				else if (node is VariableNode)
				{
					VariableNode varNode = node as VariableNode;
					// A variable that is not visible keeps -1 for both directions and is skipped.
					// Attributes have no such visibility check.
					if (varNode.IsVisible)
					{
						ascIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(
							or => or.Name == varNode.GetPropertyValueStr(VariableProperty.Name) && !or.Descending);
						descIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(
							or => or.Name == varNode.GetPropertyValueStr(VariableProperty.Name) && or.Descending);
					}
				}

				// A column is added when either direction has an order entry.
				if (ascIndex != -1 || descIndex != -1)
				{
					index++;
					OpenDirective(sb, $"&{Var("GridOrder")} = new()");
					OpenDirective(sb, $"&{Var("GridOrder")}.AscendingOrder = {ascIndex}");
					OpenDirective(sb, $"&{Var("GridOrder")}.DescendingOrder = {descIndex}");
					OpenDirective(sb, $"&{Var("GridOrder")}.GridColumnIndex = {index}");
					OpenDirective(sb, $"&{Var("GridOrders")}.Add(&{Var("GridOrder")})");
				}
			}
		}

		// Returns null when ShouldGenerateExport is false, so no export event body is produced.
		[BaseDesignerNodeMethodImplementer("ExportEvent")]
		public string GenerateExportEvent()
		{
			if (ShouldGenerateExport())
			{
				StringBuilder sb = new StringBuilder();

				bool hasCondition = false;
				// For a conditional export, the call is wrapped in an If. hasCondition makes sure
				// the matching EndIf is written at the end.
				if (ExportGenerator.Value.IsConditional)
				{
					OpenDirective(sb, $"If {ExportGenerator.Value.Call()}");
					hasCondition = true;
				}

				// The context must already hold the generated export object's name under
				// GeneratedExportObjectName, because the value is cast straight to string.
				string export = (string)GetContext()[GeneratedExportObjectName];
				OpenDirective(sb, $"{export}.Call({GetExportParameters()})");

				// Non-submit exports return a file name. The generated code links to it when it is
				// non-empty and otherwise shows the error message variable.
				if (!ExportGenerator.Value.IsSubmit)
				{
					OpenDirective(sb, $"If &{Var("ExcelFileName")} <> ''");
					OpenDirective(sb, $"Link(&{Var("ExcelFileName")})");
					OpenDirective(sb, "Else");
					OpenDirective(sb, $"msg(&{Var("ErrorMesasge")})");
					OpenDirective(sb, "EndIf");
				}

				if (hasCondition == true)
				{
					OpenDirective(sb, "EndIf");
				}
				return sb.ToString();
			}
			return null;
		}

		// Parameter order is fixed: the base parameters first, then the ExcelFileName variable for
		// non-submit exports only, then the ErrorMesasge variable every time. For a non-submit
		// export with no filters and no order selection, the result is the file-name and error
		// variables joined by ", ".
		public string GetExportParameters()
		{
			BaseCollection<string> reportParameters;

			reportParameters = GetReportBaseParameters();
			if (!ExportGenerator.Value.IsSubmit)
			{
				reportParameters.Add($"&{Var("ExcelFileName")}");
			}
			reportParameters.Add($"&{Var("ErrorMesasge")}");

			if (reportParameters.Count > 0)
			{
				return string.Join(", ", reportParameters);
			}
			return string.Empty;
		}

		// Filter arguments are added only when FiltersNode exists, and the generic filter variable
		// only when that node says to include it. OrderByVariableName is added last when
		// HasOrderSelection is set.
		public BaseCollection<string> GetReportBaseParameters()
		{
			BaseCollection<string> parms = new BaseCollection<string>();

			if (FiltersNode != null)
			{
				FilterHelper.AddFilterRelatedArguments(((IGrid)this).FilterAttributes, parms, false);

				if (FiltersNode.ShouldIncludeGenericFilter())
				{
					parms.Add($"&{((IGrid)this).GenericFilterVariableName}");
				}
			}
			if (HasOrderSelection)
			{
				parms.Add(OrderByVariableName);
			}

			return parms;
		}

		// Copies the selected order into OrderedBy, and into GridSettingsOrderedBy when grid
		// settings and the order-by UI are in use. It then reloads the grid according to the grid
		// type and GridScrollableReloadAction.
		[BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			if (ShouldGenerateOrderByUserControl())
			{
				StringBuilder sb = new StringBuilder();

				OpenDirective(sb, $"&{Var("OrderedBy")} = &{Var("SelectedOrderBy")}");
				if (UsesGridSettings && ShouldGenerateOrderByUI())
				{
					OpenDirective(sb, $"&{Var("GridSettingsOrderedBy")} = &{Var("OrderedBy")}");
				}

				GridType_Enum gridType = GridType;
				WebPanelDesignerSettings settings = ((FormDesignerPart)GetWAMKnowledgeBase()).GetSettingsProperties<WebPanelDesignerSettings>();
				// Type value 0, WithoutBaseTable and DataProviderGrid reset CurrentPage to 1
				// before Refresh when the reload action is GoToFirstPage. Otherwise they only
				// refresh.
				if (gridType == 0 || gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.DataProviderGrid)
				{
					if (settings.GridScrollableReloadAction == "GoToFirstPage")
					{
						OpenDirective(sb, $"&{Var("CurrentPage")} = 1");
						OpenDirective(sb, $"{GetFullyQualifiedName("Grid")}.Refresh()");
					}
					else
					{
						OpenDirective(sb, $"{GetFullyQualifiedName("Grid")}.Refresh()");
					}
				}
				else if (gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.SDTGrid)
				{
					// WithBaseTable and SDTGrid call FirstPage() for GoToFirstPage instead of
					// setting CurrentPage.
					if (settings.GridScrollableReloadAction == "GoToFirstPage")
					{
						OpenDirective(sb, $"{GetFullyQualifiedName("Grid")}.FirstPage()");
					}
					else
					{
						OpenDirective(sb, $"{GetFullyQualifiedName("Grid")}.Refresh()");
					}
				}
				else
				{
					// Any other grid type only refreshes, whatever the reload action.
					OpenDirective(sb, $"{GetFullyQualifiedName("Grid")}.Refresh()");
				}
				return sb.ToString();
			}
			return null;
		}
	}
}
