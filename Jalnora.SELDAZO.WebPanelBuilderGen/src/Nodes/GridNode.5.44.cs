/*
 * Turns a grid node's design settings into code snippets for a web panel: a subroutine that hides
 * or shows grid columns, a popup event for choosing columns, an on-line-activate event with its
 * subroutine, and a view switch for pivot mode. The class attributes declare the controls,
 * variables and methods the grid needs, and each generator method is tied by name to one of those
 * method declarations. Every generator returns null when its feature flags are off or there is
 * nothing to emit. GetMethod routes the pivot view switch itself and hands every other method to
 * the base class.
 */
using System.Collections.Generic;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.NodeServices;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.JalnoraHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each Control, Variable and Method declaration here gives a name template with an
	// {InternalName} placeholder, and the generator methods below refer to these declarations by
	// their first argument, such as "HideShowColumns" or "OnLineActivateSubroutine".
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Mandatory, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Mandatory, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Mandatory, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Mandatory, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Mandatory, "OrderByUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Mandatory, "Export_{InternalName}", false)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Mandatory, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Mandatory, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Mandatory, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Mandatory, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Mandatory, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Mandatory, "GridColumn_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Mandatory, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Conditional, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Mandatory, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Mandatory, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Mandatory, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Mandatory, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Mandatory, "GridOrders_{InternalName}", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Optional, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Mandatory, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Mandatory, "{InternalName}.OnLineActivate", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// The name in this attribute matches the HideShowColumns MethodDef on the class, which
		// binds this generator to that declared subroutine.
		[BaseDesignerNodeMethodImplementer("HideShowColumns")]
		public string GenerateHideShowColumnsMethod()
		{
			// No code is produced unless runtime column selection is on; otherwise the method
			// falls through and returns null.
			if (AllowRuntimeColumnSelection)
			{
				StringBuilder stringBuilder = new StringBuilder();
				// Hideable columns come back in three groups: attributes, plain variables, and SDT
				// variables. Each group uses its own control-name form and its own key in the Case
				// branches.
				GetHideableColumns(out IEnumerable<AttributeNode> attributes, out IEnumerable<VariableNode> variables, out IEnumerable<SDTVariableNode> sdtVariables);
				// Even with runtime selection on, a grid with no hideable column of any kind gets
				// no subroutine and the method returns null.
				if (Jalnora.Common.Collections.Enumerable.IsEmpty(attributes) && Jalnora.Common.Collections.Enumerable.IsEmpty(variables) && Jalnora.Common.Collections.Enumerable.IsEmpty(sdtVariables))
				{
					return null;
				}
				// The GridColumns and GridColumn variable names are looked up on the root web form
				// node, not on this grid node.
				WebFormNode webFormNode = Instance.RootNode as WebFormNode;
				// The emitted code runs the LoadAvailableColumns subroutine first, then loads the
				// saved column list for the current program (&Pgmname) and this grid's name.
				stringBuilder.AppendLine("Do " + GetMethodName("LoadAvailableColumns"));
				stringBuilder.AppendLine("SELDAZOLoadGridColumns.Call(&Pgmname,\"" + Grid + "\",&" + webFormNode.GetVariableName("GridColumns") + ")");
				stringBuilder.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
				// A second builder collects the Case branches during the same loop, because they
				// must be placed inside the Do Case block that is only written after the
				// visible-reset lines.
				StringBuilder stringBuilder2 = new StringBuilder();
				foreach (AttributeNode attributeNode in attributes)
				{
					// Every hideable column is made visible first, so only the columns the saved
					// list marks as hidden end up hidden.
					stringBuilder.AppendLine(WebFormHelper.GetAttributeControlName(attributeNode.Attribute, Instance.KBObject) + ".Visible = true");
					// Designer32 models also keep a per-column visibility variable in step with
					// the control's Visible property.
					if (ModelDefinitionFacts.IsDesigner32(this))
					{
						stringBuilder.AppendLine("&" + attributeNode.GetVariableName("IsVisibleVariable") + " = true");
					}
					// Attribute columns are matched by their bare name, so an attribute named
					// Price gives the branch Case &<GridColumn>.AttributeName =!"Price".
					stringBuilder2.AppendLine("Case &" + webFormNode.GetVariableName("GridColumn") + ".AttributeName =!\"" + attributeNode.Name + "\"");
					stringBuilder2.AppendLine(WebFormHelper.GetAttributeControlName(attributeNode.Attribute, Instance.KBObject) + ".Visible = False");
					if (ModelDefinitionFacts.IsDesigner32(this))
					{
						stringBuilder2.AppendLine("&" + attributeNode.GetVariableName("IsVisibleVariable") + " = false");
					}
				}
				foreach (VariableNode variableNode in variables)
				{
					stringBuilder.AppendLine("&" + variableNode.VariableName + ".Visible = true");
					if (ModelDefinitionFacts.IsDesigner32(this))
					{
						stringBuilder.AppendLine("&" + variableNode.GetVariableName("IsVisibleVariable") + " = true");
					}
					// Variable columns are matched with a leading ampersand, so a variable Total
					// gives the key "&Total" and cannot clash with an attribute named Total.
					stringBuilder2.AppendLine("Case &" + webFormNode.GetVariableName("GridColumn") + ".AttributeName =!\"&" + variableNode.Name + "\"");
					stringBuilder2.AppendLine("&" + variableNode.VariableName + ".Visible = False");
					if (ModelDefinitionFacts.IsDesigner32(this))
					{
						stringBuilder2.AppendLine("&" + variableNode.GetVariableName("IsVisibleVariable") + " = false");
					}
				}
				// SDT variables use the control name from GetControlName("Variable") and the
				// IsVisibleSDTVariable variable instead of the names used for attributes and plain
				// variables.
				foreach (SDTVariableNode sdtVariableNode in sdtVariables)
				{
					stringBuilder.AppendLine(sdtVariableNode.GetControlName("Variable") + ".Visible = true");
					if (ModelDefinitionFacts.IsDesigner32(this))
					{
						stringBuilder.AppendLine("&" + sdtVariableNode.GetVariableName("IsVisibleSDTVariable") + " = true");
					}
					// The key is prefixed with "SDT:", so an SDT variable Items is matched as
					// "SDT:Items".
					stringBuilder2.AppendLine("Case &" + webFormNode.GetVariableName("GridColumn") + ".AttributeName =!\"SDT:" + sdtVariableNode.Name + "\"");
					stringBuilder2.AppendLine(sdtVariableNode.GetControlName("Variable") + ".Visible = False");
					if (ModelDefinitionFacts.IsDesigner32(this))
					{
						stringBuilder2.AppendLine("&" + sdtVariableNode.GetVariableName("IsVisibleSDTVariable") + " = false");
					}
				}
				// In the emitted code, the column list is saved back before the hiding loop runs.
				stringBuilder.AppendLine("SELDAZOSaveGridColumns.Call(&Pgmname,\"" + Grid + "\",&" + webFormNode.GetVariableName("GridColumns") + ", false)");
				// The emitted loop visits each saved column, and only those whose ShowAttribute is
				// False go into the Case block; no Otherwise branch is written, so saved names
				// that match no current column run no branch.
				stringBuilder.AppendLine("For &" + webFormNode.GetVariableName("GridColumn") + " in &" + webFormNode.GetVariableName("GridColumns"));
				stringBuilder.AppendLine("If &" + webFormNode.GetVariableName("GridColumn") + ".ShowAttribute = False");
				stringBuilder.AppendLine("Do Case");
				stringBuilder.AppendLine(stringBuilder2.ToString());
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
			// Designer32 models get no select-columns event at all, even when runtime selection is
			// allowed.
			if (AllowRuntimeColumnSelection)
			{
				if (ModelDefinitionFacts.IsDesigner32(this))
				{
					return null;
				}
				StringBuilder stringBuilder = new StringBuilder();
				GetHideableColumns(out IEnumerable<AttributeNode> attributes, out IEnumerable<VariableNode> variables, out IEnumerable<SDTVariableNode> sdtVariables);
				if (Jalnora.Common.Collections.Enumerable.IsEmpty(attributes) && Jalnora.Common.Collections.Enumerable.IsEmpty(variables) && Jalnora.Common.Collections.Enumerable.IsEmpty(sdtVariables))
				{
					return null;
				}
				// Lines are ended with "\n" here rather than AppendLine, so this snippet always
				// uses LF line endings. The popup is followed by refresh.
				stringBuilder.Append($"SELDAZOSelectColumns.Popup(&Pgmname,\"{Grid}\")\n");
				stringBuilder.Append("refresh\n");
				return stringBuilder.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine()
		{
			// When both flags are set, the subroutine gets an empty body (string.Empty rather than
			// null); otherwise null is returned.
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
				// This checks the same condition as the subroutine generator, so the event and the
				// subroutine it calls through Do are emitted together.
				return string.Format("Do {0}", GetMethodName("OnLineActivateSubroutine"));
			}
			return null;
		}

		public override string GetMethod(MethodDefAttribute method)
		{
			// Only SwitchToGridView is handled here, and only when pivot mode is allowed; every
			// other method name goes to the base class.
			return method.Name switch
			{
				"SwitchToGridView" => ((!AllowPivotMode) ? null : GenerateSwitchGridViewCode()), 
				_ => base.GetMethod(method), 
			};
		}

		public string GenerateSwitchGridViewCode()
		{
			// Without a GridColumnsNode child there are no columns to switch between, so null is
			// returned.
			GridColumnsNode gridColumnsNode = this.GetChildByType<GridColumnsNode>();
			if (gridColumnsNode != null)
			{
				StringBuilder stringBuilder = new StringBuilder();
				// The grid name is passed wrapped in single quotes along with the content view
				// options worked out for this node, and the helper appends its output into the
				// builder.
				Jalnora.SELDAZO.Common.Grid.AddSwitchGridViewCode(gridColumnsNode, $"'{Grid}'", Jalnora.SELDAZO.Common.Grid.GetAvailableContentViewOptions(this), stringBuilder);
				return stringBuilder.ToString();
			}
			return null;
		}
	}
}
