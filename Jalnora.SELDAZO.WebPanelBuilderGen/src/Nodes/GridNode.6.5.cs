/*
 * Generates code text for a grid placed on a web form. The class attributes declare the events,
 * subroutines, controls and variables that belong to the grid, each named from the grid's
 * InternalName. Methods tagged with BaseDesignerNodeMethodImplementer return the body for the
 * declared method of the same name, or null when the grid's settings rule that body out. GetMethod
 * handles SwitchToGridView itself and passes every other method name to the base class. Variable
 * and control names in the generated text come from the root WebFormNode and from the node's own
 * naming helpers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UI.ControlResolution;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    //L2 Common -------------------------------------------
    [NodeDefinition("Grid"
        , false
        , "LanviRa.Resources.Icons, Grid"
        , typeof(Icons)
        , InternalNameVisible = true
        , InternalNameDescription = "Name"
        , CaptionProperties = "InternalName"
        , ManagesChildrenSet = true
        )]
    
    //L4 Sub routines definition -----------------------------------
    [MethodDef("SwitchToGridView",
         MethodType_Enum.Event,
         MethodVisibilityType_Enum.Private,
         "'ToggleContentView_{InternalName}'",
         true)]
    
    //L6 Controls Definition -----------------------------------------
    [ControlDef("SelectColumns", ControlType_Enum.Subfile, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)] //Design control
    [ControlDef("ExtendedGridUC", ControlType_Enum.Subfile, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]  //Extended control
    [ControlDef("ExportToCsvControl", ControlType_Enum.Subfile, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]  //Export control
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Subfile, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false )] //Import control
    [ControlDef("OrderByUC", ControlType_Enum.Subfile, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]  //OrderByUC in extended control
    [ControlDef("ExportControl", ControlType_Enum.Subfile, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
    
    //L6 Controls Variables -----------------------------------------
    //Excel
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]  //ExcelFileName
    [VariableDef( "ErrorMesasge" , VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}" , true )] //ExcelMessage
    
    //L7 Methods Definition ------------------------------------------
    [MethodDef("HideShowColumns"
            , MethodType_Enum.Subroutine
            , MethodVisibilityType_Enum.Public
            , "'E_HideShowColumns({InternalName})'"
            , true )]
    [MethodDef("ApplyGridConfiguration"
            , MethodType_Enum.Subroutine
            , MethodVisibilityType_Enum.Public
            , "'E_ApplyGridConfiguration({InternalName})'"
            , true )]
    [MethodDef("ApplyFreezeColumnTitles"
            , MethodType_Enum.Subroutine
            , MethodVisibilityType_Enum.Public
            , "'E_ApplyFreezeColumnTitles({InternalName})'"
            , true)]
    [MethodDef("SelectColumns"
            , MethodType_Enum.Event
            , MethodVisibilityType_Enum.Public
            , "'E_SelectColumns({InternalName})'"
            , true)]
    [MethodDef("ImportFromCsv"
            , MethodType_Enum.Event
            , MethodVisibilityType_Enum.Public
            , "'ImportFromCsv_{InternalName}'"
            , true)]
    [MethodDef("ExportEvent"
            , MethodType_Enum.Event
            , MethodVisibilityType_Enum.Public
            , "'Export_{InternalName}'"
            , true)]
    [MethodDef("ExportToCsvEvent"
            , MethodType_Enum.Event
            , MethodVisibilityType_Enum.Public
            , "'ExportToCsv_{InternalName}'"
            , true)]
    [MethodDef("ColumnOrderChanged"
            , MethodType_Enum.Event
            , MethodVisibilityType_Enum.Public
            , "ExtendedGridUC_{InternalName}.ColumnOrderChanged"
            , true)]
    [MethodDef("OrderByUCClick"
            , MethodType_Enum.Event
            , MethodVisibilityType_Enum.Public
            , "ExtendedGridUC_{InternalName}.OrderByChanged"
            , true)]
    
    //L8 Methods implementation --------------------------------------
    [MethodDef("OnLineActivateSubroutine"
        , MethodType_Enum.Subroutine
        , MethodVisibilityType_Enum.Extended
        , "'U_OnLineActivate({InternalName})'"
        , true)]
    [MethodDef("OnLineActivateEvent"
        , MethodType_Enum.Event
        , MethodVisibilityType_Enum.Public
        , "{InternalName}.OnLineActivate"
        , true)]
    
    //L9 Variables Definition -----------------------------------------
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]//selectedColumnOrder
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)] //gridMetadataActionGroup
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)] //gridMetadataColumnsGroup variable
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)] //gridMetadataColumn variable
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)] //gridOrders variable
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)] //gridOrder variable
    
    //L10 Controls implementation -----------------------------------------
    [ControlDef("ColumnFilterSections", ControlType_Enum.Subfile, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)] //htmlSecFilters
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)] //selectedOrderBy

    //L11 Variables implementation -----------------------------------------
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]//gridMetadata variable
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)] //to manage FreezeColumnTitles property
    
    //L12 Grid Controls Methods Definition -----------------------------------------
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Subfile, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        #region Hide & Show Columns

        // Builds the body in two buffers. sb makes every selected column visible, while aux
        // collects one Case branch per column that hides it. The result then calls the save
        // routine, loops over the configured columns and, for each one whose ShowAttribute is
        // False, runs a Do Case made from aux. Returns null unless runtime column selection is
        // enabled and ShouldGenerateRuntimeColumnSelection approves it.
        [BaseDesignerNodeMethodImplementer("HideShowColumns")]
        public string GenerateHideShowColumnsMethod()
        {
            IEnumerable<AttributeNode> selected;
            IEnumerable<VariableNode> varSelected;
            IEnumerable<SDTVariableNode> sdtSelected;

            // The && short-circuits, so ShouldGenerateRuntimeColumnSelection runs only when
            // GetAllowRuntimeColumnSelectionValue() is true. The three out sequences are read only
            // inside this branch.
            if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out selected, out varSelected, out sdtSelected))
            {
                StringBuilder sb = new StringBuilder();

                // WF must not be null here, because every Case line and the save call below go
                // through WF.GetVariableName. If Root is not a WebFormNode, the first such call
                // throws.
                WebFormNode WF = this.Instance.Root as WebFormNode;
				
	            sb.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
				
                // Case branches wait in aux until every column has been reset to visible in sb.
                // The generated code therefore first shows all columns and then hides the ones
                // configured as hidden.
                StringBuilder aux = new StringBuilder();

                foreach (AttributeNode att in selected)
                {
                    sb.AppendLine(att.Name + DALNaming.VISIBLE_COLUMN_SUFFIX + ".Visible = true");
	
	                // Tests the AllowRuntimeColumnSelection property, not
	                // GetAllowRuntimeColumnSelectionValue() from the outer condition. When the
	                // property is false, the Visible lines are still emitted but the
	                // IsVisibleVariable assignments are left out.
	                if (AllowRuntimeColumnSelection)
	                {
	                    sb.AppendLine("&" + att.GetVariableName("IsVisibleVariable") + " = true");
	                }

	                // The match key for an attribute column is its EntityAttributeName written as
	                // a string literal. An attribute whose entity name is Price yields the branch
	                // Case ...AttributeName = "Price".
	                aux.AppendLine("Case &" + WF.GetVariableName("GridColumn") + ".AttributeName =!\"" + att.EntityAttributeName + "\"");
                    aux.AppendLine(att.Name + DALNaming.VISIBLE_COLUMN_SUFFIX + ".Visible = False");

	                if (AllowRuntimeColumnSelection)
	                {
	                    aux.AppendLine("&" + att.GetVariableName("IsVisibleVariable") + " = false");
	                }
                }
                // Variable columns set Visible through VisibleColumnName with an & prefix, unlike
                // attribute columns, which use Name plus DALNaming.VISIBLE_COLUMN_SUFFIX.
                foreach (var att in varSelected)
                {
                    sb.AppendLine("&" + att.VisibleColumnName + ".Visible = true");

                    if (AllowRuntimeColumnSelection)
                    {
                        sb.AppendLine("&" + att.GetVariableName("IsVisibleVariable") + " = true");
                    }

                    // Variable keys carry a leading & inside the literal, so a variable named
                    // Total matches "&Total". This keeps its key distinct from an attribute column
                    // named Total.
                    aux.AppendLine("Case &" + WF.GetVariableName("GridColumn") + ".AttributeName =!\"&" + att.Name + "\"");
                    aux.AppendLine("&" + att.VisibleColumnName + ".Visible = False");

                    if (AllowRuntimeColumnSelection)
                    {
                        aux.AppendLine("&" + att.GetVariableName("IsVisibleVariable") + " = false");
                    }
                }
                // SDT columns take their control name from GetControlName("Variable") and their
                // flag from IsVisibleSDTVariable, not IsVisibleVariable.
                foreach (var att in sdtSelected)
                {
                    sb.AppendLine(att.GetControlName("Variable") + ".Visible = true");

                    if (AllowRuntimeColumnSelection)
                    {
                        sb.AppendLine("&" + att.GetVariableName("IsVisibleSDTVariable") + " = true");
                    }

                    // SDT keys are prefixed with "SDT:", so an SDT variable named Items matches
                    // "SDT:Items".
                    aux.AppendLine("Case &" + WF.GetVariableName("GridColumn") + ".AttributeName =!\"SDT:" +att.Name +  "\"");
                    aux.AppendLine(att.GetControlName("Variable") + ".Visible = False");

                    if (AllowRuntimeColumnSelection)
                    {
                        aux.AppendLine("&" + att.GetVariableName("IsVisibleSDTVariable") + " = false");
                    }
                }

                // The save call comes before the For loop, so the generated code passes the
                // configuration to SELDAZOSaveGridConfiguration before reading its GridColumns.
                // Its arguments are the program name, the grid's InternalName as a literal, the
                // configuration variable and false.
                sb.AppendLine("SELDAZOSaveGridConfiguration.Call(&Pgmname, !\"" + (this as IGrid).InternalName + "\",&"+ WF.GetVariableName("GridConfiguration") +", false)");
                sb.AppendLine("For &" + WF.GetVariableName("GridColumn") + " in &" + WF.GetVariableName("GridConfiguration") + ".GridColumns");
                sb.AppendLine("If &" + WF.GetVariableName("GridColumn") + ".ShowAttribute = False");
                sb.AppendLine("Do Case");
                // aux already ends with a line break, so AppendLine adds one empty line before
                // EndCase. If nothing was selected, aux is empty and the Do Case holds no
                // branches.
                sb.AppendLine(aux.ToString());
                sb.AppendLine("EndCase");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                return sb.ToString();
            }

            return null;
        }		

        #endregion

        #region Runtime columns selection methods

        // Emits a call that opens the column-selection popup for this grid, followed by refresh.
        // The call passes the program name and the grid's InternalName as a literal.
        [BaseDesignerNodeMethodImplementer("SelectColumns")]
        public string GenerateSelectColumnsMethod()
        {
            // Generates only when GetAllowRuntimeColumnSelectionValue() is true and the
            // AllowRuntimeColumnSelection property is false, the opposite property state from the
            // one that adds the IsVisible flags in the hide and show body. In every other case the
            // method returns null.
            if (GetAllowRuntimeColumnSelectionValue() && !AllowRuntimeColumnSelection)
            {
                if (ShouldGenerateAllowRuntimeColumnSelection())
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("SELDAZOSelectColumns.Popup(&Pgmname,!\"" + (this as IGrid).InternalName + "\")");
                    sb.AppendLine("refresh");
                    return sb.ToString();
                }
            }
			
            return null;
        }

        #endregion

        #region OnLineActivate

        // Returns an empty body when both AllowSelection and GenerateOnLineActivateEvent are true,
        // and null otherwise. An empty string is distinct from null here.
        [BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
        public string GenerateOnLineActivateEventSubroutine()
        {
            if (AllowSelection && GenerateOnLineActivateEvent)
            {
                return string.Empty;
            }
            return null;
        }

        // Uses the same condition as the subroutine generator, so the event body is produced
        // exactly when the subroutine body is. The event then invokes that subroutine with Do, by
        // the name GetMethodName resolves from the U_OnLineActivate template.
        [BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
        public string GenerateOnLineActivateEventCode()
        {
            if (AllowSelection && GenerateOnLineActivateEvent)
            {
                return string.Format("Do {0}", this.GetMethodName("OnLineActivateSubroutine"));
            }
            return null;
        }

        #endregion

        #region Switch Grid View

        // SwitchToGridView has no BaseDesignerNodeMethodImplementer method, so it is routed here.
        // It yields null unless IsGridWithAjax(this) is true, and all other method names fall
        // through to base.GetMethod.
        public override string GetMethod(MethodDefAttribute method)
        {
            switch (method.Name)
            {
                case "SwitchToGridView":
                    if (!IsGridWithAjax(this))
                    {
                        return null;
                    }
                    return GenerateSwitchGridViewCode(); 
                default:
                    return base.GetMethod(method);
            }
        }
        // Delegates the actual text to the GridColumnsNode child. That child writes into sb using
        // the grid's InternalName in subroutine form and the available content view options.
        // Returns null when the grid has no GridColumnsNode child.
        public string GenerateSwitchGridViewCode()
        {
            var gridColumnsNode = base.GetChildByType<GridColumnsNode>();
            if (gridColumnsNode != null)
            {
                var sb = new StringBuilder();
                gridColumnsNode.AddSwitchGridViewCode(this.InternalName.ToSubroutine(),
                    this.GetAvailableContentViewOptions(),
                    sb);
                return sb.ToString();
            }
            return null;
        }
        #endregion
    }
}
