/*
 * Generates script text for a grid's runtime column selection. One routine fills a column list
 * with default visibility; the other runs it, passes the list to SELDAZOLoadGridColumns and
 * SELDAZOSaveGridColumns with the program name and grid id, then hides columns flagged off. Both
 * return null when AllowRuntimeColumnSelection is off. Both split columns through
 * GetHideableColumns and take the collection and item variable names from the root web form node.
 * Each column is keyed by an AttributeName string, and the hide routine's case branches match only
 * keys that the load routine writes.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Forms;
	using System.ComponentModel.Design;
	using System.Collections;
	using System.Text;
	using System.Runtime.CompilerServices;
	using Jalnora.Udm.Framework;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Resources.UI;
	using Jalnora.Common.Helpers;
	using Jalnora.Common;
	using Jalnora.Common.Helpers.Structure;
	using Jalnora.Common.Helpers.Reflection;
	using Jalnora.Common.Collections;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using LanviRa.Resources;
	using LanviRa.Utils;

	// Each ControlDef, MethodDef and VariableDef pairs a key with a name pattern that contains
	// {InternalName}.
	[NodeDefinitionAttribute("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("GridFiltersUC", ControlType_Enum.Object, ControlVisibilityType_Enum.Generated, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Object, ControlVisibilityType_Enum.Generated, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Object, ControlVisibilityType_Enum.Generated, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Object, ControlVisibilityType_Enum.Generated, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Object, ControlVisibilityType_Enum.Generated, "OrderByUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Object, ControlVisibilityType_Enum.Generated, "Export_{InternalName}", false)]

	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "'Export_{InternalName}'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Popup, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratedNotModifiable, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Generated, "'E_HideShowColumns({InternalName})'", true)]

	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Generated, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Generated, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Generated, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Generated, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Generated, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Generated, "GridColumn_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Generated, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Generated, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Generated, "GridOrders_{InternalName}", true)]

	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("HideShowColumns")]
		public string GenerateHideShowColumnsMethod()
		{
			// When runtime column selection is off, null is returned and no body is produced.
			if (AllowRuntimeColumnSelection)
			{
				StringBuilder sb = new StringBuilder();
                IEnumerable<AttributeNode> hideableColumns;
                IEnumerable<VariableNode> notHideableColumns;
                IEnumerable<SDTVariableNode> notHideableSDTColumns;

                // The three groups are model attributes, variables and SDT variables, and each
                // gets its own loop below with its own key format.
                GetHideableColumns(out hideableColumns, out notHideableColumns, out notHideableSDTColumns);

				// If there are no columns at all, null is returned before any text is written, so
				// no calls and no empty Do Case block are emitted.
				if (Jalnora.Common.Collections.Enumerable.IsEmpty<AttributeNode>(hideableColumns)
					&& Jalnora.Common.Collections.Enumerable.IsEmpty<VariableNode>(notHideableColumns)
					&& Jalnora.Common.Collections.Enumerable.IsEmpty<SDTVariableNode>(notHideableSDTColumns))
					return null;

				// The collection and item variable names come from the root web form node's
				// GridColumns and GridColumn properties, not from this grid.
				WebFormNode webFormNode = Instance.RootNode as WebFormNode;

				// The generated order is: fill defaults through the LoadAvailableColumns routine,
				// load, show every column, save, then hide the columns whose entries are flagged
				// off.
				sb.AppendLine("Do " + GetMethodName("LoadAvailableColumns"));
				sb.AppendLine("SELDAZOLoadGridColumns.Call(&Pgmname,\"" + this.GridId + "\",&" + webFormNode.GetPropertyValueStr("GridColumns") + ")");
                sb.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");

                // Case branches are gathered separately while the show lines are written, because
                // they belong inside the For/Do Case block that comes after the save call.
                StringBuilder sbCase = new StringBuilder();

				foreach (AttributeNode att in hideableColumns)
				{
					// Attribute columns are shown and hidden through the model's control name for
					// the attribute, while the key uses the node name.
					string attributeControl = att.Attribute.GetControlName(Instance.Model);
					sb.AppendLine(attributeControl + ".Visible = true");
					// For transactions the column's IsVisibleVariable is kept in step with the
					// control; elsewhere only Visible is set.
					if (IsTransaction)
						sb.AppendLine("&" + att.GetPropertyValueStr("IsVisibleVariable") + " = true");

                    // Attribute keys are the bare name, so an attribute Price matches
                    // AttributeName Price. This must equal what GenerateLoadAvailableColumns
                    // writes.
                    sbCase.AppendLine("Case &" + webFormNode.GetPropertyValueStr("GridColumn") + ".AttributeName =!\"" + att.Name + "\"");
                    sbCase.AppendLine(attributeControl + ".Visible = False");
                    if (IsTransaction)
                        sbCase.AppendLine("&" + att.GetPropertyValueStr("IsVisibleVariable") + " = false");
                }
				// Variable keys get a leading ampersand, so a variable Total matches &Total and
				// stays distinct from an attribute also named Total.
				foreach (VariableNode var in notHideableColumns)
				{
                    sb.AppendLine("&" + var.VariableName + ".Visible = true");
                    if (IsTransaction)
                        sb.AppendLine("&" + var.GetPropertyValueStr("IsVisibleVariable") + " = true");

                    sbCase.AppendLine("Case &" + webFormNode.GetPropertyValueStr("GridColumn") + ".AttributeName =!\"&" + var.Name + "\"");
                    sbCase.AppendLine("&" + var.VariableName + ".Visible = False");
                    if (IsTransaction)
                        sbCase.AppendLine("&" + var.GetPropertyValueStr("IsVisibleVariable") + " = false");
                }
				// SDT keys get an SDT: prefix, so Item matches SDT:Item. Their flag lives in
				// IsVisibleSDTVariable rather than IsVisibleVariable.
				foreach (SDTVariableNode sdtVar in notHideableSDTColumns)
				{
                    sb.AppendLine(sdtVar.GetFullMemberName("Variable") + ".Visible = true");
                    if (IsTransaction)
                        sb.AppendLine("&" + sdtVar.GetPropertyValueStr("IsVisibleSDTVariable") + " = true");

                    sbCase.AppendLine("Case &" + webFormNode.GetPropertyValueStr("GridColumn") + ".AttributeName =!\"SDT:" + sdtVar.Name + "\"");
                    sbCase.AppendLine(sdtVar.GetFullMemberName("Variable") + ".Visible = False");
                    if (IsTransaction)
                        sbCase.AppendLine("&" + sdtVar.GetPropertyValueStr("IsVisibleSDTVariable") + " = false");
                }

				// The save call comes after every column is set visible and before the hide loop.
				// The trailing false is passed through as is.
				sb.AppendLine("SELDAZOSaveGridColumns.Call(&Pgmname,\"" + this.GridId + "\",&" + webFormNode.GetPropertyValueStr("GridColumns") + ", false)");

				// For each entry whose ShowAttribute is False, the loop runs the case branch whose
				// key matches. An entry with no matching branch stays visible, since there is no
				// Otherwise branch.
				sb.AppendLine("For &" + webFormNode.GetPropertyValueStr("GridColumn") + " in &" + webFormNode.GetPropertyValueStr("GridColumns"));
				sb.AppendLine("If &" + webFormNode.GetPropertyValueStr("GridColumn") + ".ShowAttribute = False");
                sb.AppendLine("Do Case");

				// AppendLine adds one extra blank line here, because each branch line already ends
				// with a newline.
				sb.AppendLine(sbCase.ToString());
				
                sb.AppendLine("EndCase");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");

				return sb.ToString();
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
		public string GenerateLoadAvailableColumns()
		{

			// This body becomes the LoadAvailableColumns routine that the HideShowColumns text
			// runs first. When selection is off, it returns null.
			if (AllowRuntimeColumnSelection)
			{
                StringBuilder sb = new StringBuilder();
                IEnumerable<AttributeNode> hideableColumns;
                IEnumerable<VariableNode> notHideableColumns;
                IEnumerable<SDTVariableNode> notHideableSDTColumns;

                // It uses the same grouping and key formats as GenerateHideShowColumnsMethod.
                // Unlike that method it has no empty check, so with no columns it still emits the
                // reset line.
                GetHideableColumns(out hideableColumns, out notHideableColumns, out notHideableSDTColumns);

                WebFormNode webFormNode = Instance.RootNode as WebFormNode;

                // The routine starts from a new collection each time it runs, so entries are not
                // appended on top of an earlier list.
                sb.AppendLine("&" + webFormNode.GetPropertyValueStr("GridColumns") + " = new()");

				foreach (AttributeNode att in hideableColumns)
				{
                    // new() starts a fresh item for each column before its fields are set and it
                    // is added.
                    sb.AppendLine("&" + webFormNode.GetPropertyValueStr("GridColumn") + " = new()");
                    sb.AppendLine("&" + webFormNode.GetPropertyValueStr("GridColumn") + ".AttributeName = !\"" + att.Name + "\"");
                    sb.AppendLine("&" + webFormNode.GetPropertyValueStr("GridColumn") + ".ColumnTitle = !\"" + att.CompleteP_Description + "\"");
                    // Design-time visibility becomes the default ShowAttribute. A C# bool formats
                    // as True or False, so a hidden attribute yields ShowAttribute = False.
                    sb.AppendLine(String.Format("&{0}.ShowAttribute = {1}", webFormNode.GetPropertyValueStr("GridColumn"), att.Visible));
                    sb.AppendLine("&" + webFormNode.GetPropertyValueStr("GridColumns") + ".Add(&" + webFormNode.GetPropertyValueStr("GridColumn") + ")");
                }

                // Variable titles come from Description and SDT titles from DisplayName(), while
                // attribute titles use CompleteP_Description.
                foreach (VariableNode var in notHideableColumns)
                {
                    sb.AppendLine("&" + webFormNode.GetPropertyValueStr("GridColumn") + " = new()");
                    sb.AppendLine("&" + webFormNode.GetPropertyValueStr("GridColumn") + ".AttributeName = !\"&" + var.Name + "\"");
                    sb.AppendLine("&" + webFormNode.GetPropertyValueStr("GridColumn") + ".ColumnTitle = !\"" + var.Description + "\"");
                    sb.AppendLine(String.Format("&{0}.ShowAttribute = {1}", webFormNode.GetPropertyValueStr("GridColumn"), var.Visible));
                    sb.AppendLine("&" + webFormNode.GetPropertyValueStr("GridColumns") + ".Add(&" + webFormNode.GetPropertyValueStr("GridColumn") + ")");
                }

                foreach (SDTVariableNode sdtVar in notHideableSDTColumns)
                {
                    sb.AppendLine("&" + webFormNode.GetPropertyValueStr("GridColumn") + " = new()");
                    sb.AppendLine("&" + webFormNode.GetPropertyValueStr("GridColumn") + ".AttributeName = !\"SDT:" + sdtVar.Name + "\"");
                    sb.AppendLine("&" + webFormNode.GetPropertyValueStr("GridColumn") + ".ColumnTitle = !\"" + sdtVar.DisplayName() + "\"");
                    sb.AppendLine(String.Format("&{0}.ShowAttribute = {1}", webFormNode.GetPropertyValueStr("GridColumn"), sdtVar.Visible));
                    sb.AppendLine("&" + webFormNode.GetPropertyValueStr("GridColumns") + ".Add(&" + webFormNode.GetPropertyValueStr("GridColumn") + ")");
                }

                return sb.ToString();
			}

			return null;
		}
	}
}
