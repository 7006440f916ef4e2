/*
 * Produces the source text for the grid control's generated events and subroutines. Each public
 * generator is tied to a declared method definition and returns null when the feature it serves is
 * switched off. Runtime column selection uses two generators. One emits a popup call that lets the
 * user pick columns. The other emits a routine that first makes every eligible column visible and
 * then hides the columns the saved configuration marks as not shown. The names of the parent web
 * form's column and configuration variables are read through IndexedProperty. GetMethod sends the
 * view-switch event to a generator that passes the work to the grid's columns child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Represents the Grid control node.
	/// </summary>
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Local, "GridOrder_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Local, @"ExcelErr_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Local, @"FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Local, @"SelectedOrderBy_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Local, @"ExcelFileName_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Local, @"GridMetadata_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Local, @"GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Local, @"GridMetadataColumn_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Local, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Local, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Local, @"GridOrders_{InternalName}", true)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Data, ControlVisibilityType_Enum.Local, @"FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Data, ControlVisibilityType_Enum.Local, @"Export_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Data, ControlVisibilityType_Enum.Local, @"ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Data, ControlVisibilityType_Enum.Local, @"ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Data, ControlVisibilityType_Enum.Local, @"ExportToCsv_{InternalName}", false)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, @"'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, @"ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Data, ControlVisibilityType_Enum.Local, "ImportFromCsvControl_{InternalName}", false)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, @"'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local, @"'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "{InternalName}.OnLineActivate", true)]
    [ControlDef("SelectColumns", ControlType_Enum.Data, ControlVisibilityType_Enum.Local, "K2BSelectColumns{InternalName}", false)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Data, ControlVisibilityType_Enum.Local, "ColumnFilterSections_{InternalName}", false)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "'ExportToCsv_{InternalName}'", true)]
    public class GridNode : BaseGridNode, IGrid
	{
		#region Methods

		/// <summary>
		/// Generate the HideShow Columns Code
		/// </summary>
		/// <returns>The code</returns>
		[BaseDesignerNodeMethodImplementer("HideShowColumns")]
		public string GenerateHideShowColumnsMethod()
		{
			// These three collections are filled as out arguments by
			// ShouldGenerateRuntimeColumnSelection and are read only inside the block below.
			IEnumerable<AttributeNode> attributes;
			IEnumerable<VariableNode> variables;
			IEnumerable<SDTVariableNode> sdtVariables;
			// Because && short-circuits, the out collections are assigned only when runtime column
			// selection is allowed, and the block that reads them runs only in that case.
			if (this.GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out attributes, out variables, out sdtVariables))
            {
                StringBuilder generatedCode = new StringBuilder();
                // The web form supplies the names of the GridColumn and GridConfiguration
                // variables that the emitted loop iterates over.
                WebFormNode webForm = this.FirstParent as WebFormNode;
                generatedCode.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
                // The two builders produce two parts of the output. generatedCode receives the
                // "make visible" prologue followed by the loop. showHidecolumnCode collects one
                // Case branch per column, and these branches are spliced into the Do Case at the
                // end.
                StringBuilder showHidecolumnCode = new StringBuilder();
                // Each attribute column adds a line to the prologue that makes it visible, and a
                // Case branch that hides it again.
                foreach (AttributeNode attribute in attributes)
                {
                    generatedCode.AppendLine(attribute.AttributeInstance.Variable.GetFullyQualifiedName((IWebForm)this.GetFirstParent<WebFormNode>(true)) + ".Visible = true");
                    // When column conditions apply, the column's IsVisibleVariable is set
                    // alongside the control's Visible, so the two stay in step both when it is
                    // shown and when it is hidden.
                    if (this.ShouldApplyColumnConditions)
                    {
                        generatedCode.AppendLine("&" + IndexedProperty.Get(attribute, "IsVisibleVariable") + " = true");
                    }
                    // An attribute column matches on its bare name. For example, an attribute
                    // Price produces the match string "Price".
                    showHidecolumnCode.AppendLine("Case &" + (string)IndexedProperty.Get(webForm, "GridColumn") + ".AttributeName =!\"" + (string)attribute.Name + "\"");
                    showHidecolumnCode.AppendLine(attribute.AttributeInstance.Variable.GetFullyQualifiedName((IWebForm)this.GetFirstParent<WebFormNode>(true)) + ".Visible = False");
                    if (this.ShouldApplyColumnConditions)
                    {
                        showHidecolumnCode.AppendLine("&" + IndexedProperty.Get(attribute, "IsVisibleVariable") + " = false");
                    }
                }

                foreach (VariableNode variable in variables)
                {
                    generatedCode.AppendLine("&" + variable.VariableName + ".Visible = true");
                    if (this.ShouldApplyColumnConditions)
                    {
                        generatedCode.AppendLine("&" + IndexedProperty.Get(variable, "IsVisibleVariable") + " = true");
                    }
                    // A variable column matches on its name with an & prefix. For example, a
                    // variable Total produces "&Total", so an attribute and a variable with the
                    // same name give different match strings.
                    showHidecolumnCode.AppendLine("Case &" + (string)IndexedProperty.Get(webForm, "GridColumn") + ".AttributeName =!\"&" + (string)variable.Name + "\"");
                    showHidecolumnCode.AppendLine("&" + variable.VariableName + ".Visible = False");
                    if (this.ShouldApplyColumnConditions)
                    {
                        showHidecolumnCode.AppendLine("&" + IndexedProperty.Get(variable, "IsVisibleVariable") + " = false");
                    }
                }

                foreach (SDTVariableNode sdtVariable in sdtVariables)
                {
                    // An SDT column is referenced through its "Variable" indexed property as
                    // written, with no & added. Its match string is prefixed with "SDT:".
                    generatedCode.AppendLine((string)IndexedProperty.Get(sdtVariable, "Variable") + ".Visible = true");
                    if (this.ShouldApplyColumnConditions)
                    {
                        generatedCode.AppendLine("&" + IndexedProperty.Get(sdtVariable, "IsVisibleSDTVariable") + " = true");
                    }
                    showHidecolumnCode.AppendLine("Case &" + (string)IndexedProperty.Get(webForm, "GridColumn") + ".AttributeName =!\"SDT:" + (string)sdtVariable.Name + "\"");
                    showHidecolumnCode.AppendLine((string)IndexedProperty.Get(sdtVariable, "Variable") + ".Visible = False");
                    if (this.ShouldApplyColumnConditions)
                    {
                        showHidecolumnCode.AppendLine("&" + IndexedProperty.Get(sdtVariable, "IsVisibleSDTVariable") + " = false");
                    }
                }

                // The save call is emitted after every column has been made visible and before the
                // loop that reads GridColumns from the same configuration variable.
                generatedCode.AppendLine("K2BSaveGridConfiguration.Call(&Pgmname, !\"" + (string)this.InternalName + "\",&" + (string)IndexedProperty.Get(webForm, "GridConfiguration") + ", false)");
                // The emitted loop hides only the columns whose ShowAttribute is False. A column
                // that matches none of the Case branches keeps the Visible = true set by the
                // prologue.
                generatedCode.AppendLine("For &" + (string)IndexedProperty.Get(webForm, "GridColumn") + " in &" + (string)IndexedProperty.Get(webForm, "GridConfiguration") + ".GridColumns");
                generatedCode.AppendLine("If &" + IndexedProperty.Get(webForm, "GridColumn") + ".ShowAttribute = False");
                generatedCode.AppendLine("Do Case");
                generatedCode.AppendLine(showHidecolumnCode.ToString());
                generatedCode.AppendLine("EndCase");
                generatedCode.AppendLine("EndIf");
                generatedCode.AppendLine("EndFor");

                return generatedCode.ToString();
            }
			// Null is returned when runtime column selection is off or
			// ShouldGenerateRuntimeColumnSelection returns false.
			return null;
		}

		[BaseDesignerNodeMethodImplementer("SelectColumns")]
		public string GenerateSelectColumnsMethod()
		{
			// Null is returned unless runtime column selection is allowed, column conditions are
			// not applied, and ShouldGenerateAllowRuntimeColumnSelection returns true.
			if (this.GetAllowRuntimeColumnSelectionValue() == true)
			{
				if (!this.ShouldApplyColumnConditions && this.ShouldGenerateAllowRuntimeColumnSelection())
				{
					StringBuilder generatedCode = new StringBuilder();
                    // The popup call receives the program name and this grid's InternalName. The
                    // refresh line is emitted right after it.
                    generatedCode.AppendLine("K2BSelectColumns.Popup(&Pgmname,!\"" + this.InternalName + "\")");
                    generatedCode.AppendLine("refresh");
                    return generatedCode.ToString();
                }
				return null;
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
        public string GenerateOnLineActivateEventSubroutine()
        {
            // Both flags must hold. In that case the result is an empty string rather than null,
            // while the event generator below emits its call under the same two flags, so the
            // subroutine and its caller are produced together.
            return this.AllowSelection && this.GenerateOnLineActivateEvent ? String.Empty : null;
        }

        [BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
        public string GenerateOnLineActivateEventCode()
        {
            // The result is a single line that calls the subroutine named by
            // OnLineActivateSubroutine. For example, if that value were X, the line would be "Do
            // X".
            return this.AllowSelection && this.GenerateOnLineActivateEvent ? String.Format("Do {0}", OnLineActivateSubroutine) : null;
        }

        // Only SwitchToGridView is handled here; every other method name is passed to the base
        // implementation.
        public override string GetMethod(MethodDefAttribute method)
		{
			switch (method.Name)
			{
                case "SwitchToGridView":
                    // Null is returned for this event when view switching is not available.
                    if (!this.SwitchViewsAvailable)
                        return null;
                    return GenerateSwitchGridViewCode();
				default:
					return base.GetMethod(method);
			}
		}

		/// <summary>
		/// Generate the switch grid view code
		/// </summary>
		/// <returns>The code</returns>
		public string GenerateSwitchGridViewCode()
		{
			// Without a GridColumnsNode child there are no columns to switch views for, so null is
			// returned.
			GridColumnsNode columnsContainer = this.GetChildByType<GridColumnsNode>();
			if (columnsContainer == null)
				return null;
			StringBuilder code = new StringBuilder();
			// The columns node writes the code into the builder, using the grid name and the
			// content view options available to this grid.
			columnsContainer.AddSwitchGridViewCode(this.GridName, this.GetAvailableContentViewOptions(), code);
			return code.ToString();
		}

		#endregion
	}
}
