/*
 * Generates script text for a grid's runtime features in a web panel: hiding and showing columns
 * from a saved configuration, a column-selection popup, the line-activate event, and switching the
 * grid's content view. Each generator returns script text when its feature is enabled and null
 * otherwise. The generators marked with BaseDesignerNodeMethodImplementerAttribute are tied by
 * name to the MethodDefAttribute entries on the class. SwitchToGridView has no such marker, so
 * GetMethod handles it directly and passes every other method definition to the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Architecture.Common.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Declares the methods, controls and variables this node contributes to the generated object.
	// Each has a name and a template built around {InternalName}, such as
	// "GridOrder_{InternalName}". The generators below refer to these entries by name, for example
	// through GetMethodName("OnLineActivateSubroutine").
	[NodeDefinitionAttribute("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible=true, InternalNameDescription="Name", CaptionProperties="InternalName", ManagesChildrenSet=true)]
    [MethodDefAttribute("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'")]
    [ControlDefAttribute("SelectColumns", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "SELDAZOSelectColumns{InternalName}")]
    [MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutines, "'U_OnLineActivate({InternalName})'")]
    [MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate")]
	[ControlDefAttribute("ExtendedGridUC", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}")]
	[ControlDefAttribute("ExportToCsvControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}")]
	[ControlDefAttribute("ImportFromCsvCtl", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}")]
	[ControlDefAttribute("OrderByUC", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}")]
	[ControlDefAttribute("ExportControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "Export_{InternalName}")]
	[MethodDefAttribute("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'")]
	[MethodDefAttribute("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'")]
	[MethodDefAttribute("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.OrderByChanged")]
	[MethodDefAttribute("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'")]
	[MethodDefAttribute("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'")]
	[MethodDefAttribute("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.ColumnOrderChanged")]
	[MethodDefAttribute("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'")]
	[MethodDefAttribute("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'")]	
	[MethodDefAttribute("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'")]	
	[VariableDefAttribute("SelectedColumnOrder", VariableVisibilityType_Enum.Public, "SelectedColumnOrder_{InternalName}")]
	[VariableDefAttribute("GridMetadataActionGroup", VariableVisibilityType_Enum.Public, "GridMetadataActionGroup_{InternalName}")]
	[VariableDefAttribute("GridMetadataColumnGroup", VariableVisibilityType_Enum.Public, "GridMetadataColumnGroup_{InternalName}")]
	[VariableDefAttribute("GridMetadataColumn", VariableVisibilityType_Enum.Public, "GridMetadataColumn_{InternalName}")]
	[VariableDefAttribute("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}")]
    [VariableDefAttribute("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}")]
    [ControlDefAttribute("ColumnFilterSections", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}")]
    [ControlDefAttribute("FreezeColumnTitlesControlContainer", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}")]
    [VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}")]
    [VariableDefAttribute("GridMetadata", VariableVisibilityType_Enum.Public, "GridMetadata_{InternalName}")]
    [VariableDefAttribute("FreezeColumnTitles", VariableVisibilityType_Enum.Public, "FreezeColumnTitles_{InternalName}")]
    [VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}")]
    [VariableDefAttribute("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}")]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
        // Builds the HideShowColumns subroutine body. The generated script first makes every known
        // column visible. It then saves the grid configuration for this grid's UniqueID and loops
        // over the saved GridColumns. For each column whose ShowAttribute is False, a Do Case on
        // AttributeName hides the matching column.
        [BaseDesignerNodeMethodImplementerAttribute("HideShowColumns")]
        public string GenerateHideShowColumnsMethod()
        {
            if (GetAllowRuntimeColumnSelectionValue())
            {
                IEnumerable<AttributeNode> sdtAttributes;
                IEnumerable<VariableNode> sdtVariables;
                IEnumerable<SDTVariableNode> sdtSDTVariables;

                // Three kinds of column come back, and each uses its own Case key format. For an
                // attribute node named CustomerName the key is "CustomerName". For a variable node
                // named Total the key is "&Total". For an SDT variable node named Lines the key is
                // "SDT:Lines". The saved AttributeName must follow the same format for a branch to
                // match.
                if (ShouldGenerateRuntimeColumnSelection(out sdtAttributes, out sdtVariables, out sdtSDTVariables))
                {
                    StringBuilder script = new StringBuilder();
                    // The code relies on Root being a WebFormNode. The GridColumn and
                    // GridConfiguration variable names used in the Case lines and in the loop are
                    // read from it.
                    WebFormNode webFormNode = Root as WebFormNode;

                    script.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");

                    // The Case branches are collected here while the reset lines go into script.
                    // After the loop over saved columns is opened, the branches are placed inside
                    // a single Do Case.
                    StringBuilder caseBuilder = new StringBuilder();

                    foreach (AttributeNode attributeNode in sdtAttributes)
                    {
                        // Attribute columns are addressed by GetVarName(Root), variable columns by
                        // "&" plus VariableName, and SDT columns by their "Variable" control name.
                        // The reset line and the hide line for a column use the same expression.
                        script.AppendLine(string.Format("{0}.Visible = true", attributeNode.GetVarName(this.Root)));
                        // When GeneratesColumnSelection is set, each column's IsVisible variable
                        // is kept in step with its Visible property: it is set true on reset and
                        // false when the column is hidden.
                        if (GeneratesColumnSelection)
                        {
                            script.AppendLine(string.Format("&{0} = true", attributeNode.GetVariableName("IsVisibleVariable")));
                        }
                        caseBuilder.AppendLine(string.Format("Case &{0}.AttributeName =!\"{1}\"", webFormNode.GetVariableName("GridColumn"), attributeNode.Name));
                        caseBuilder.AppendLine(string.Format("{0}.Visible = False", attributeNode.GetVarName(this.Root)));
                        if (GeneratesColumnSelection)
                        {
                            caseBuilder.AppendLine(string.Format("&{0} = false", attributeNode.GetVariableName("IsVisibleVariable")));
                        }
                    }

                    foreach (VariableNode variableNode in sdtVariables)
                    {
                        script.AppendLine(string.Format("&{0}.Visible = true", variableNode.VariableName));
                        if (GeneratesColumnSelection)
                        {
                            script.AppendLine(string.Format("&{0} = true", variableNode.GetVariableName("IsVisibleVariable")));
                        }
                        caseBuilder.AppendLine(string.Format("Case &{0}.AttributeName =!\"&{1}\"", webFormNode.GetVariableName("GridColumn"), variableNode.Name));
                        caseBuilder.AppendLine(string.Format("&{0}.Visible = False", variableNode.VariableName));
                        if (GeneratesColumnSelection)
                        {
                            caseBuilder.AppendLine(string.Format("&{0} = false", variableNode.GetVariableName("IsVisibleVariable")));
                        }
                    }

                    foreach (SDTVariableNode sdtVariableNode in sdtSDTVariables)
                    {
                        script.AppendLine(string.Format("{0}.Visible = true", sdtVariableNode.GetControlName("Variable")));
                        if (GeneratesColumnSelection)
                        {
                            script.AppendLine(string.Format("&{0} = true", sdtVariableNode.GetVariableName("IsVisibleSDTVariable")));
                        }
                        caseBuilder.AppendLine(string.Format("Case &{0}.AttributeName =!\"SDT:{1}\"", webFormNode.GetVariableName("GridColumn"), sdtVariableNode.Name));
                        caseBuilder.AppendLine(string.Format("{0}.Visible = False", sdtVariableNode.GetControlName("Variable")));
                        if (GeneratesColumnSelection)
                        {
                            caseBuilder.AppendLine(string.Format("&{0} = false", sdtVariableNode.GetVariableName("IsVisibleSDTVariable")));
                        }
                    }

                    // This call comes after every reset line. The loop below therefore starts from
                    // all columns visible and hides only those the configuration marks as not
                    // shown.
                    script.AppendLine(string.Format("SELDAZOSaveGridConfiguration.Call(&Pgmname, !\"{0}\",&{1}, false)",
                        UniqueID, webFormNode.GetVariableName("GridConfiguration")));

                    script.AppendLine(string.Format("For &{0} in &{1}.GridColumns",
                        webFormNode.GetVariableName("GridColumn"), webFormNode.GetVariableName("GridConfiguration")));

                    // A saved column with ShowAttribute False that matches no Case branch stays
                    // visible. If all three column sequences are empty, the generated Do Case has
                    // no branches.
                    script.AppendLine(string.Format("If &{0}.ShowAttribute = False", webFormNode.GetVariableName("GridColumn")));

                    script.AppendLine("Do Case");

                    // caseBuilder's text already ends with a line break. AppendLine adds one more
                    // before EndCase.
                    script.AppendLine(caseBuilder.ToString());

                    script.AppendLine("EndCase");
                    script.AppendLine("EndIf");
                    script.AppendLine("EndFor");
                    return script.ToString();
                }
            }

            // This point is reached, returning null, when runtime column selection is off or
            // ShouldGenerateRuntimeColumnSelection returns false.
            return null;
        }

        // Produces the SelectColumns event body only when runtime column selection is allowed,
        // GeneratesColumnSelection is false and ShouldGenerateAllowRuntimeColumnSelection agrees.
        // The body opens the SELDAZOSelectColumns popup with the program name and this grid's
        // UniqueID, followed by refresh.
        [BaseDesignerNodeMethodImplementerAttribute("SelectColumns")]
        public string GenerateSelectColumnsMethod()
        {
            if (GetAllowRuntimeColumnSelectionValue() && !GeneratesColumnSelection && ShouldGenerateAllowRuntimeColumnSelection())
            {
                StringBuilder script = new StringBuilder();
                script.AppendLine(string.Format("SELDAZOSelectColumns.Popup(&Pgmname,!\"{0}\")", UniqueID));
                script.AppendLine("refresh");
                return script.ToString();
            }

            return null;
        }

        // Returns String.Empty rather than null under the same two conditions that
        // GenerateOnLineActivateEventCode checks. The subroutine that the event's Do line calls is
        // therefore produced exactly when that event is.
        [BaseDesignerNodeMethodImplementerAttribute("OnLineActivateSubroutine")]
        public string GenerateOnLineActivateEventSubroutine()
        {
            if (AllowSelection)
            {
                if (GenerateOnLineActivateEvent)
                {
                    return String.Empty;
                }
            }

            return null;
        }

        // Under the same conditions, the event body is a single Do statement. It calls the name
        // that GetMethodName resolves for the OnLineActivateSubroutine definition.
        [BaseDesignerNodeMethodImplementerAttribute("OnLineActivateEvent")]
        public string GenerateOnLineActivateEventCode()
        {
            if (AllowSelection)
            {
                if (GenerateOnLineActivateEvent)
                {
                    return string.Format("Do {0}", this.GetMethodName("OnLineActivateSubroutine"));
                }
            }
            return null;
        }

        // SwitchToGridView is generated only when the grid has content view options available. If
        // HasAvailableContentViewOptions is false, null is returned and base.GetMethod is not
        // consulted for it.
        public override string GetMethod(MethodDefAttribute method)
        {
            if (method.Name == "SwitchToGridView")
            {
                if (!HasAvailableContentViewOptions)
                    return null;
                return GenerateSwitchGridViewCode();
            }
            else
            {
                return base.GetMethod(method);
            }
        }

        // Delegates to the GridColumnsNode child, which writes into the builder using this grid's
        // UniqueID as a string and the content view options from the IGrid implementation. Without
        // a GridColumnsNode child the result is null.
        public string GenerateSwitchGridViewCode()
        {
            GridColumnsNode gridColumnsNode = base.GetChildByType<GridColumnsNode>() as GridColumnsNode;

            if (gridColumnsNode != null)
            {
                StringBuilder switchGridViewCode = new StringBuilder();
                gridColumnsNode.AddSwitchGridViewCode(UniqueID.ToString(), ((IGrid)this).GetAvailableContentViewOptions(), switchGridViewCode);
                return switchGridViewCode.ToString();
            }
            return null;
        }
	}
}
