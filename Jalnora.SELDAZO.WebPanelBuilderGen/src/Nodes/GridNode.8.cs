/*
 * Generates the text of grid-related event and subroutine bodies for a panel-building node. Each
 * method returns a source string, or null when its feature does not apply. The column-visibility
 * subroutine first makes every runtime-selectable column visible. It then saves the grid
 * configuration and hides the columns whose stored ShowAttribute is false, matching each column's
 * AttributeName against a Case branch built for that column. The column-selection event opens a
 * popup and refreshes, and is produced only when row selection is off; the two line-activation
 * members share one condition, so the event's Do call and the subroutine it names appear together.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Defines a Grid node.
	/// </summary>
	/// <CustomCode />
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[NodeDefinition("Grid", false, "Grid", InternalNameVisible = true, InternalNameDescription = "Name", ManagesChildrenSet = true, CaptionProperties = "InternalName:GridSDT:LevelGridSDT")]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	public class GridNode : BaseGridNode, IGrid, IGenerateObject, IVariablesGenerator, IVariablesDefinitionGenerator, IStandardActionsSecurity, IFilterContext, ICollectionView
	{
        #region METHODS GENERATION
        
        /// <summary>
        /// Used to Generate source code for HideShowColumns method.
        /// </summary>		
        /// <returns>The string with the HideShowColumns code.</returns>			
        [BaseDesignerNodeMethodImplementer("HideShowColumns")]
        public string GenerateHideShowColumnsMethod()
        {
            // Returns null when the runtime column selection value is off, before any columns are
            // gathered; the method also ends with null when ShouldGenerateRuntimeColumnSelection
            // reports nothing to generate.
            if (!GetAllowRuntimeColumnSelectionValue())
                return null;

            IEnumerable<AttributeNode> gridVariables;
            IEnumerable<VariableNode> gridVariablesDataList;
            IEnumerable<SDTVariableNode> sdtVariables;
            // The three out sequences hold grid attributes, plain variables and SDT variables, and
            // each kind is emitted below with its own naming pattern; an empty sequence simply
            // yields no lines for that kind.
            if (ShouldGenerateRuntimeColumnSelection(out gridVariables, out gridVariablesDataList, out sdtVariables))
            {
                StringBuilder strResult = new StringBuilder();
                // The main container is expected to be a WebFormNode, because its GridColumn and
                // GridConfiguration names are spliced into the generated loop.
                WebFormNode contextNode = this.MainContainerNode as WebFormNode;

                // This is important to sync columns. (if the program changed from the last time the columns were saved)
                strResult.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");

                // strN collects the Case branches that hide columns; it is filled in the same
                // loops as strResult but emitted only later, inside the Do Case of the generated
                // For loop.
                StringBuilder strN = new StringBuilder();
                
                foreach(AttributeNode v in gridVariables)
                {
                    // Every column is made visible first, so columns hidden by an earlier
                    // configuration come back before the saved settings are reapplied; when
                    // AllowSelection is on, the column's visibility variable is also set to true.
                    strResult.AppendLine(v.Attribute.Name + ".Visible = true");
                    if (this.AllowSelection)
                        strResult.AppendLine("&" + v.IsVisibleVariable + " = true");

                    // Attribute columns are matched by their bare name; for example, an attribute
                    // named CustomerId yields the branch Case &<GridColumn>.AttributeName
                    // =!"CustomerId".
                    strN.AppendLine("Case &" + contextNode.GridColumn + ".AttributeName =!\"" + v.Attribute.Name + "\"");
                    strN.AppendLine(v.Attribute.Name + ".Visible = False");
                    if (this.AllowSelection)
                        strN.AppendLine("&" + v.IsVisibleVariable + " = false");
                }
                foreach(VariableNode var in gridVariablesDataList)
                {
                    strResult.AppendLine("&" + var.Variable.Name + ".Visible = true");
                    if (this.AllowSelection)
                        strResult.AppendLine("&" + var.IsVisibleVariable + " = true");

                    // Variable columns are matched with a leading ampersand in the key, such as
                    // "&Total", so a variable and an attribute with the same name get different
                    // branches.
                    strN.AppendLine("Case &" + contextNode.GridColumn + ".AttributeName =!\"&" + var.Variable.Name + "\"");
                    strN.AppendLine("&" + var.Variable.Name + ".Visible = False");
                    if (this.AllowSelection)
                        strN.AppendLine("&" + var.IsVisibleVariable + " = false");
                }
                // SDT entries are keyed differently: the Case text uses an "SDT:" prefix plus the
                // underlying attribute name, while the Visible lines use the SDT variable's own
                // name.
                foreach (SDTVariableNode sdtAttr in sdtVariables)
                {
                    strResult.AppendLine(sdtAttr.Variable.Name + ".Visible = true");
                    if (this.AllowSelection)
                        strResult.AppendLine("&" + sdtAttr.IsVisibleSDTVariable + " = true");

                    strN.AppendLine("Case &" + contextNode.GridColumn + ".AttributeName =!\"SDT:" + sdtAttr.AttributeNode.Attribute.Name + "\"");
                    strN.AppendLine(sdtAttr.Variable.Name + ".Visible = False");
                    if (this.AllowSelection)
                        strN.AppendLine("&" + sdtAttr.IsVisibleSDTVariable + " = false");
                }

                // The save call is emitted before the loop that reads GridColumns from the
                // configuration variable. It passes the program name, this grid's InternalName as
                // a quoted literal, and false as the last argument.
                strResult.AppendLine("SELDAZOSaveGridConfiguration.Call(&Pgmname, !\"" + this.InternalName + "\",&" + contextNode.GridConfiguration + ", false)");
                strResult.AppendLine("For &" + contextNode.GridColumn + " in &" + contextNode.GridConfiguration + ".GridColumns");
                // Only columns whose ShowAttribute is False reach the Case branches, so any column
                // without a matching branch stays visible.
                strResult.AppendLine("If &" + contextNode.GridColumn + ".ShowAttribute = False");
                strResult.AppendLine("Do Case");
                strResult.AppendLine(strN.ToString());
                strResult.AppendLine("EndCase");
                strResult.AppendLine("EndIf");
                strResult.AppendLine("EndFor");
                return strResult.ToString();
            }
            return null;
        }

        /// <summary>
        /// Used to Generate source code for SelectColumns method.
        /// </summary>		
        /// <returns>The string with the SelectColumns code.</returns>			
        [BaseDesignerNodeMethodImplementer("SelectColumns")]
        public string GenerateSelectColumnsMethod()
        {
            // Column selection must be allowed at runtime; otherwise no event body is generated.
            if (!GetAllowRuntimeColumnSelectionValue())
                return null;

            // With AllowSelection on, this popup event is not generated and null is returned, even
            // if runtime column selection is allowed.
            if (this.AllowSelection)
                return null;

            bool withRuntimeColumnsConfiguration = ShouldGenerateAllowRuntimeColumnSelection();

            if (withRuntimeColumnsConfiguration)
            {
                StringBuilder strResult = new StringBuilder();
                // For a grid named Grid1 this emits SELDAZOSelectColumns.Popup(&Pgmname,!"Grid1")
                // followed by a refresh line, and only when
                // ShouldGenerateAllowRuntimeColumnSelection returns true.
                strResult.AppendLine("SELDAZOSelectColumns.Popup(&Pgmname,!\"" + this.InternalName + "\")");
                strResult.AppendLine("refresh");
                return strResult.ToString();
            }
            return null;
        }

        // Returns an empty string rather than null when AllowSelection and
        // GenerateOnLineActivateEvent both hold, and null otherwise. The condition matches
        // GenerateOnLineActivateEventCode, so the subroutine is produced whenever the event that
        // calls it is.
        [BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
        public string GenerateOnLineActivateEventSubroutine()
        {
            if (this.AllowSelection && GenerateOnLineActivateEvent)
                return string.Empty;

            return null;
        }

        [BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
        public string GenerateOnLineActivateEventCode()
        {
            // The event body is a single Do statement whose target is the value of this node's
            // OnLineActivateSubroutine property, read through the IParameterizable interface.
            if (this.AllowSelection && GenerateOnLineActivateEvent)
                return "Do " + ((IParameterizable)this).GetProperty("OnLineActivateSubroutine");

            return null;
        }
        #endregion
	}
}
