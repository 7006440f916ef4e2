/*
 * Produces the text of the event and subroutine code for a grid node in a generated web panel, as
 * strings. The class attributes declare the grid's methods, controls and variables, with names
 * built from templates that contain {InternalName}. Each method marked
 * BaseDesignerNodeMethodImplementer returns the body for the declared method of the same name. It
 * returns null when its feature is off. GetMethod handles SwitchToGridView itself and passes every
 * other method definition to the base class.
 */
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ExtendedGridUC and OrderByUC control definitions use the same name template, so both
	// resolve to the control ExtendedGridUC_{InternalName}.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.EVENT, MethodVisibilityType_Enum.EDITABLE, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.HIDDEN, "K2BSelectColumns{InternalName}", false)]
	[MethodDef("ImportFromCsv", MethodType_Enum.EVENT, MethodVisibilityType_Enum.HIDDEN, "'ImportFromCsv_{InternalName}'", true)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.HIDDEN, "ImportFromCsvControl_{InternalName}", false)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.HIDDEN, "'ExportToCsv_{InternalName}'", true)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.HIDDEN, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.HIDDEN, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.HIDDEN, "Export_{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.HIDDEN, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.HIDDEN, "ExtendedGridUC_{InternalName}", false)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.HIDDEN, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.HIDDEN, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.HIDDEN, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.HIDDEN, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.HIDDEN, "GridMetadata_{InternalName}", true)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.HIDDEN, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.HIDDEN, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.HIDDEN, "GridOrder_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.HIDDEN, "ExcelErr_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.HIDDEN, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.HIDDEN, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.HIDDEN, "ExcelFileName_{InternalName}", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.HIDDEN, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.HIDDEN, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.READONLY, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.HIDDEN, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.HIDDEN, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.EVENT, MethodVisibilityType_Enum.HIDDEN, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.HIDDEN, "'Export_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.EVENT, MethodVisibilityType_Enum.HIDDEN, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("SelectColumns", MethodType_Enum.EVENT, MethodVisibilityType_Enum.HIDDEN, "'E_SelectColumns({InternalName})'", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// Returns a body in two parts. The first part shows every output attribute, plain variable
		// column and SDT variable column. The second part saves the grid configuration, then loops
		// over its columns and hides each one whose ShowAttribute is False. The hide branches go
		// into a separate builder so they can be placed inside the Do Case of that loop.
		[BaseDesignerNodeMethodImplementer("HideShowColumns")]
		public string GenerateHideShowColumnsMethod()
		{
			IEnumerable<AttributeNode> outputAttributes;
			IEnumerable<VariableNode> genexusGridColumns;
			IEnumerable<SDTVariableNode> gridVariables;

			// If runtime column selection is not allowed, no subroutine body is produced, even
			// when the grid has columns.
			if (!GetAllowRuntimeColumnSelectionValue())
			{
				return null;
			}

			// The out overload also returns the three column collections that the loops below walk
			// through.
			if (ShouldGenerateRuntimeColumnSelection(out outputAttributes, out genexusGridColumns, out gridVariables))
			{
				StringBuilder hideCode = new StringBuilder();
				// The column and configuration variable names come from the root web form, not
				// from this grid, so every grid on the form refers to the same form-level
				// variables.
				WebFormNode container = this.Parent.RootNode as WebFormNode;
				hideCode.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
				StringBuilder code = new StringBuilder();

				foreach (AttributeNode attribute in outputAttributes)
				{
					// Every column is set visible first, so that only the columns the saved
					// configuration marks as hidden end up hidden. Columns added since the
					// configuration was saved stay visible.
					hideCode.AppendLine(attribute.InternalName + this.Parent.ControlNameSuffix + ".Visible = true");
					// The parameterless check decides whether the per-column IsVisible variables
					// are kept in step with the control's Visible property.
					if (ShouldGenerateRuntimeColumnSelection())
					{
						hideCode.AppendLine("&" + attribute.GetVariableName("IsVisibleVariable") + " = true");
					}
					// Attribute columns are matched by their bare name. For an attribute named
					// Price, the branch is Case &GridColumn.AttributeName =!"Price", assuming the
					// form variable resolves to GridColumn.
					code.AppendLine("Case &" + container.GetVariableName("GridColumn") + ".AttributeName =!\"" + attribute.Name + "\"");
					code.AppendLine(attribute.InternalName + this.Parent.ControlNameSuffix + ".Visible = False");
					if (ShouldGenerateRuntimeColumnSelection())
					{
						code.AppendLine("&" + attribute.GetVariableName("IsVisibleVariable") + " = false");
					}
				}

				foreach (VariableNode variable in genexusGridColumns)
				{
					hideCode.AppendLine("&" + variable.InternalName + ".Visible = true");
					if (ShouldGenerateRuntimeColumnSelection())
					{
						hideCode.AppendLine("&" + variable.GetVariableName("IsVisibleVariable") + " = true");
					}
					// Plain variable columns are matched with a leading ampersand, for example
					// "&Total", so they cannot collide with an attribute of the same name.
					code.AppendLine("Case &" + container.GetVariableName("GridColumn") + ".AttributeName =!\"&" + variable.Name + "\"");
					code.AppendLine("&" + variable.InternalName + ".Visible = False");
					if (ShouldGenerateRuntimeColumnSelection())
					{
						code.AppendLine("&" + variable.GetVariableName("IsVisibleVariable") + " = false");
					}
				}

				foreach (var variable in gridVariables)
				{
					hideCode.AppendLine(variable.GetControlName("Variable") + ".Visible = true");
					if (ShouldGenerateRuntimeColumnSelection())
					{
						hideCode.AppendLine("&" + variable.GetVariableName("IsVisibleSDTVariable") + " = true");
					}
					// SDT variable columns are matched with an "SDT:" prefix. Their visibility is
					// tracked in the IsVisibleSDTVariable variable, not in IsVisibleVariable.
					code.AppendLine("Case &" + container.GetVariableName("GridColumn") + ".AttributeName =!\"SDT:" + variable.Name + "\"");
					code.AppendLine(variable.GetControlName("Variable") + ".Visible = False");
					if (ShouldGenerateRuntimeColumnSelection())
					{
						code.AppendLine("&" + variable.GetVariableName("IsVisibleSDTVariable") + " = false");
					}
				}

				// The configuration is saved under the program name and this grid's Name before
				// the loop reads its GridColumns.
				hideCode.AppendLine("K2BSaveGridConfiguration.Call(&Pgmname, !\"" + this.Name + "\",&" + container.GetVariableName("GridConfiguration") + ", false)");
				hideCode.AppendLine("For &" + container.GetVariableName("GridColumn") + " in &" + container.GetVariableName("GridConfiguration") + ".GridColumns");
				hideCode.AppendLine("If &" + container.GetVariableName("GridColumn") + ".ShowAttribute = False");
				hideCode.AppendLine("Do Case");
				// If the grid has no output columns, the Do Case is emitted with no branches, and
				// the loop hides nothing.
				hideCode.AppendLine(code.ToString());
				hideCode.AppendLine("EndCase");
				hideCode.AppendLine("EndIf");
				hideCode.AppendLine("EndFor");
				return hideCode.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("SelectColumns")]
		public string GenerateSelectColumnsMethod()
		{
			// The popup path runs only when the parameterless ShouldGenerateRuntimeColumnSelection
			// is false. That is the opposite of the condition that makes HideShowColumns maintain
			// the IsVisible variables, so at most one of the two mechanisms manages column
			// visibility.
			if (GetAllowRuntimeColumnSelectionValue() && !ShouldGenerateRuntimeColumnSelection() && ShouldGenerateAllowRuntimeColumnSelection())
			{
				StringBuilder toggleCode = new StringBuilder();
				toggleCode.AppendLine("K2BSelectColumns." + "Popup(&Pgmname,!\"" + this.Name + "\")");
				// A refresh is emitted after the popup call.
				toggleCode.AppendLine("refresh");
				return toggleCode.ToString();
			}
			return null;
		}

		// When both flags are set, this returns an empty string, which is a subroutine body with
		// no statements. In every other case it returns null.
		[BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine"),]
		public string GenerateOnLineActivateEventSubroutine()
		{
			if (AllowSelection && GenerateOnLineActivateEvent)
			{
				return string.Empty;
			}
			return null;
		}

		// This uses the same condition as the subroutine above, so the event calls the subroutine
		// only when the subroutine body is also produced.
		[BaseDesignerNodeMethodImplementer("OnLineActivateEvent"),]
		public string GenerateOnLineActivateEventCode()
		{
			if (AllowSelection && GenerateOnLineActivateEvent)
			{
				// CallMethodProperty resolves the subroutine's declared name,
				// 'U_OnLineActivate({InternalName})', so the Do statement always matches the
				// generated subroutine.
				return "Do " + this.CallMethodProperty("OnLineActivateSubroutine");
			}
			return null;
		}

		// SwitchToGridView is decided here instead of through an implementer method, because its
		// code also depends on IsViewOptionSwitchButtonVisible.
		public override string GetMethod(MethodDefAttribute method)
		{
			if (method.Caller == "SwitchToGridView")
			{
				if (IsViewOptionSwitchButtonVisible)
				{
					// When the switch button is hidden, null is returned and
					// GenerateSwitchGridViewCode is not called at all.
					return GenerateSwitchGridViewCode();
				}
				return null;
			}
			return base.GetMethod(method);
		}

		// The toggle code is produced by the GridColumnsNode child. It receives the toggle
		// control's internal name and the available content view options, and it appends into a
		// builder created here. Without that child, the result is null.
		public string GenerateSwitchGridViewCode()
		{
			GridColumnsNode gridColumnsNode = this.GetChildByType<GridColumnsNode>();
			if (gridColumnsNode != null)
			{
				StringBuilder code = new StringBuilder();
				gridColumnsNode.AddSwitchGridViewCode(GetToggleGridViewInternalName(this.Name), this.GetAvailableContentViewOptions(), code);
				return code.ToString();
			}
			return null;
		}
	}
}
