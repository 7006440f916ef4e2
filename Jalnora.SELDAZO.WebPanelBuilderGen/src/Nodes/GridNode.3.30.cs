/*
 * Generates the source text of event handlers and subroutines for a grid on a web form, building
 * each body with a StringBuilder. The class-level attributes declare the hidden variables, user
 * controls and methods the grid adds to the form. Methods marked BaseDesignerNodeMethodImplementer
 * carry the name of one MethodDef entry, while GetMethod routes SwitchToGridView by hand. Each
 * generator checks its enabling flags first and returns null when the feature is off or there is
 * nothing to emit. Column hiding and column selection both start from GetHideableColumns and give
 * up when it finds no attributes, variables or SDT variables.
 */
using System;
using LanviRa.Resources;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Text;
using Jalnora.Common.Collections;
using System.Collections.Generic;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each name template carries {InternalName}, so two grids on one form get different names for
	// their hidden variables, controls and events.
	[VariableDef("GridTotal", VariableVisibilityType.Hidden, "GridTotal_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType.Hidden, "GridTotals_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType.Hidden, "GridOrders_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType.Hidden, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType.Hidden, "GridOrder_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType.Hidden, "GridColumns_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType.Hidden, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType.Hidden, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType.Hidden, "ExcelFileName_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType.UserControl, ControlVisibilityType.Hidden, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType.UserControl, ControlVisibilityType.Hidden, "Export_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType.UserControl, ControlVisibilityType.Hidden, "OrderByUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType.UserControl, ControlVisibilityType.Hidden, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType.UserControl, ControlVisibilityType.Hidden, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType.UserControl, ControlVisibilityType.Hidden, "SELDAZOSelectColumns{InternalName}", false)]
	[MethodDef("HideShowColumns", MethodType.Static, MethodVisibilityType.Hidden, "'E_HideShowColumns({InternalName})'", callSuper: true)]
	[MethodDef("OnLineActivateSubroutine", MethodType.Static, MethodVisibilityType.Public, "'U_OnLineActivate({InternalName})'", callSuper: true)]
	[MethodDef("OnLineActivateEvent", MethodType.Instance, MethodVisibilityType.Hidden, "{InternalName}.OnLineActivate", callSuper: true)]
	[MethodDef("SelectColumns", MethodType.Instance, MethodVisibilityType.Hidden, "'E_SelectColumns({InternalName})'", callSuper: true)]
	[MethodDef("OrderByUCClick", MethodType.Instance, MethodVisibilityType.Hidden, "OrderByUC_{InternalName}.OrderByChanged", callSuper: true)]
	[MethodDef("ExportEvent", MethodType.Instance, MethodVisibilityType.Hidden, "'Export_{InternalName}'", callSuper: true)]
	[MethodDef("SwitchToGridView", MethodType.Instance, MethodVisibilityType.Internal, "'ToggleContentView_{InternalName}'", callSuper: true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
		[BaseDesignerNodeMethodImplementer("HideShowColumns")]
		public string GenerateHideShowColumnsMethod()
		{
			// A body is produced only when runtime column selection is allowed; otherwise the
			// result is null.
			if (GetAllowRuntimeColumnSelectionValue())
			{
				StringBuilder stringBuilder = new StringBuilder();
				// Three separate sequences come back, one each for attributes, plain variables and
				// SDT variables, because each kind is named differently in the emitted code.
				GetHideableColumns(out IEnumerable<AttributeNode> attributesToHide, out IEnumerable<VariableNode> variablesToHide, out IEnumerable<SDTVariableNode> sdtVariablesToHide);
				// Even with runtime selection on, having nothing hideable means no body, so null
				// is returned.
				if (Enumerable.IsEmpty(attributesToHide) && Enumerable.IsEmpty(variablesToHide) && Enumerable.IsEmpty(sdtVariablesToHide))
				{
					return null;
				}
				// Assumes the tree root is a WebFormNode, because the GridColumns and GridColumn
				// variable names are resolved through the form rather than through this node.
				WebFormNode form = Instance.Root as WebFormNode;
				// The available columns are loaded first, then the stored selection for this grid
				// is read into the GridColumns variable.
				stringBuilder.AppendLine("Do " + GetMethodName("LoadAvailableColumns"));
				stringBuilder.AppendLine("SELDAZOLoadGridColumns.Call(&Pgmname,\"" + NameWithoutGrid + "\",&" + form.GetVariableName("GridColumns") + ")");
				stringBuilder.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
				// The Case branches are collected apart from the main body because they must be
				// emitted inside the Do Case near the end, after every column has already been
				// made visible.
				StringBuilder notFoundAttributesDoCases = new StringBuilder();
				foreach (AttributeNode attribute in attributesToHide)
				{
					// Every hideable column is first set visible, so a column hidden by an earlier
					// selection shows again unless the saved list still hides it.
					stringBuilder.AppendLine(attribute.Attribute.GetQualifiedName(Instance.Model) + ".Visible = true");
					// When StaticItemRequired holds, the IsVisibleVariable flag is kept in step
					// with the Visible property in both the show lines and the hide branches.
					if (StaticItemRequired())
					{
						stringBuilder.AppendLine("&" + attribute.GetVariableName("IsVisibleVariable") + " = true");
					}
					// Attributes match on their bare name, variables on an & prefix and SDT
					// variables on an SDT: prefix, so names that coincide across the three kinds
					// still give distinct Case strings.
					notFoundAttributesDoCases.AppendLine("Case &" + form.GetVariableName("GridColumn") + ".AttributeName =!\"" + attribute.Name + "\"");
					notFoundAttributesDoCases.AppendLine(attribute.Attribute.GetQualifiedName(Instance.Model) + ".Visible = False");
					if (StaticItemRequired())
					{
						notFoundAttributesDoCases.AppendLine("&" + attribute.GetVariableName("IsVisibleVariable") + " = false");
					}
				}
				foreach (VariableNode variable in variablesToHide)
				{
					stringBuilder.AppendLine("&" + variable.VariableName + ".Visible = true");
					if (StaticItemRequired())
					{
						stringBuilder.AppendLine("&" + variable.GetVariableName("IsVisibleVariable") + " = true");
					}
					notFoundAttributesDoCases.AppendLine("Case &" + form.GetVariableName("GridColumn") + ".AttributeName =!\"&" + variable.Name + "\"");
					notFoundAttributesDoCases.AppendLine("&" + variable.VariableName + ".Visible = False");
					if (StaticItemRequired())
					{
						notFoundAttributesDoCases.AppendLine("&" + variable.GetVariableName("IsVisibleVariable") + " = false");
					}
				}
				foreach (SDTVariableNode sdt in sdtVariablesToHide)
				{
					stringBuilder.AppendLine(sdt.GetControlName("Variable") + ".Visible = true");
					if (StaticItemRequired())
					{
						stringBuilder.AppendLine("&" + sdt.GetVariableName("IsVisibleSDTVariable") + " = true");
					}
					notFoundAttributesDoCases.AppendLine("Case &" + form.GetVariableName("GridColumn") + ".AttributeName =!\"SDT:" + sdt.Name + "\"");
					notFoundAttributesDoCases.AppendLine(sdt.GetControlName("Variable") + ".Visible = False");
					if (StaticItemRequired())
					{
						notFoundAttributesDoCases.AppendLine("&" + sdt.GetVariableName("IsVisibleSDTVariable") + " = false");
					}
				}
				// The list is saved again after the sync lines and before the hide loop reads it.
				stringBuilder.AppendLine("SELDAZOSaveGridColumns.Call(&Pgmname,\"" + NameWithoutGrid + "\",&" + form.GetVariableName("GridColumns") + ", false)");
				// For example, if the saved entry for attribute Price has ShowAttribute False, the
				// loop reaches the Case for "Price" and emits Price.Visible = False. Entries with
				// ShowAttribute True keep the visible state set above.
				stringBuilder.AppendLine("For &" + form.GetVariableName("GridColumn") + " in &" + form.GetVariableName("GridColumns"));
				stringBuilder.AppendLine("If &" + form.GetVariableName("GridColumn") + ".ShowAttribute = False");
				stringBuilder.AppendLine("Do Case");
				stringBuilder.AppendLine(notFoundAttributesDoCases.ToString());
				stringBuilder.AppendLine("EndCase");
				stringBuilder.AppendLine("EndIf");
				stringBuilder.AppendLine("EndFor");
				return stringBuilder.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("SelectColumns")]
		public string GenerateSelectColumnsMethod()
		{
			if (GetAllowRuntimeColumnSelectionValue())
			{
				// Unlike the hide/show body, which only adds flag assignments when
				// StaticItemRequired holds, this method emits no popup at all in that case.
				if (StaticItemRequired())
				{
					return null;
				}
				StringBuilder stringBuilder = new StringBuilder();
				GetHideableColumns(out IEnumerable<AttributeNode> attributesToHide, out IEnumerable<VariableNode> variablesToHide, out IEnumerable<SDTVariableNode> sdtVariablesToHide);
				// Same emptiness rule as the hide/show body, so both methods return null for the
				// same grids.
				if (Enumerable.IsEmpty(attributesToHide) && Enumerable.IsEmpty(variablesToHide) && Enumerable.IsEmpty(sdtVariablesToHide))
				{
					return null;
				}
				// Uses an explicit \n rather than AppendLine, so these lines end in LF whatever
				// Environment.NewLine is.
				stringBuilder.AppendFormat("SELDAZOSelectColumns.Popup(&Pgmname,\"{0}\")\n", NameWithoutGrid);
				stringBuilder.AppendFormat("refresh\n");
				return stringBuilder.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine()
		{
			// Both AllowSelection and GenerateOnLineActivateEvent must hold. In that case an empty
			// string, not null, is returned, which keeps the result distinct from the disabled
			// case.
			if (AllowSelection && GenerateOnLineActivateEvent)
			{
				return string.Empty;
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode()
		{
			if (AllowSelection && GenerateOnLineActivateEvent)
			{
				// The event body only calls the subroutine by its generated name, and it checks
				// the same two flags, so the call and the subroutine appear together.
				return string.Format("Do {0}", GetMethodName("OnLineActivateSubroutine"));
			}
			return null;
		}

		public override string GetMethod(MethodDefAttribute method)
		{
			// SwitchToGridView is matched by UniqueName here. When ShowToggleContentViewAction is
			// off it yields null and never reaches the base class.
			if (method.UniqueName == "SwitchToGridView")
			{
				if (ShowToggleContentViewAction)
				{
					return GenerateSwitchGridViewCode();
				}
				return null;
			}
			// Every other method is resolved by the base class.
			return base.GetMethod(method);
		}

		public string GenerateSwitchGridViewCode()
		{
			// Without a GridColumnsNode child there are no columns to switch between, so null is
			// returned.
			GridColumnsNode columnsNode = GetChildByType<GridColumnsNode>();
			StringBuilder stringBuilder;
			if (columnsNode != null)
			{
				stringBuilder = new StringBuilder();
				// The log variable name comes from the grid name: a NameWithoutGrid of Orders
				// gives &WCLog_Orders.
				Grid.AddSwitchGridViewCode(columnsNode, "&WCLog_" + NameWithoutGrid, Grid.GetAvailableContentViewOptions(this), stringBuilder);
				return stringBuilder.ToString();
			}
			return null;
		}
	}
}
