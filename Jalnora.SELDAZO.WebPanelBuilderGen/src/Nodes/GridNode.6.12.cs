/*
 * Generates the source text of one grid's runtime methods in the web panel designer: hiding and
 * showing columns from a saved configuration, the column-selection popup, the line-activate event
 * and its subroutine, and the switch between grid and content views. The class attributes declare
 * the variables, events, subroutines and controls that the grid contributes. Each of them is named
 * from a template containing {InternalName}. Each generator is tied to one declared method name,
 * either through BaseDesignerNodeMethodImplementer or through the GetMethod override, and returns
 * the code as a string or null. The generators read flags such as AllowSelection,
 * UseExtendedGridUC and ContentViewEnabled, and HideShowColumns also reads variable names from the
 * parent web form.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Variables;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // ExportControl and ExportEvent share the Export_{InternalName} template, as do
    // ExportToCsvControl and ExportToCsvEvent, so each event names its own control. ExtendedGridUC
    // and OrderByUC resolve to the same ExtendedGridUC_{InternalName} name, which is also the
    // source of the OrderByChanged and ColumnOrderChanged events.
    [NodeDefinition("Grid", false, iconResource: "LanviRa.Resources.Icons, Grid", iconType: typeof(LanviRa.Resources.Icons),
         InternalNameVisible = true, InternalNameDescription = "Name",
         CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Data_Variable, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Data_Variable, "GridMetadata_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Data_Variable, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Data_Variable, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Data_Variable, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Data_Variable, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Data_Variable, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Data_Variable, "GridMetadataActionGroup_{InternalName}", true)]
    [MethodDef("ExportEvent", MethodType_Enum.EventBlock, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", addToCode: true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.EventBlock, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.EventBlock, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.EventBlock, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", addToCode: true)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Data_Variable, "SELDAZOSelectColumns{InternalName}", false)]
    [MethodDef("SwitchToGridView", MethodType_Enum.EventBlock, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", addToCode: true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.EventBlock, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Event, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.EventBlock, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.EventBlock, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Data_Variable, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Data_Variable, "ExtendedGridUC_{InternalName}", false)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Data_Variable, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Data_Variable, "GridOrders_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Data_Variable, "Export_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Data_Variable, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Data_Variable, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Data_Variable, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Data_Variable, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Data_Variable, "SelectedOrderBy_{InternalName}", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {

        // Builds the HideShowColumns body in two parts. A prefix sets every candidate column
        // visible, and a Do Case, with one branch per column, hides a column when the saved
        // configuration marks it as not shown. Returns null when runtime column selection is off
        // or ShouldGenerateRuntimeColumnSelection returns false.
        [BaseDesignerNodeMethodImplementer("HideShowColumns")]
        public string GenerateHideShowColumnsMethod()
        {
            IEnumerable<AttributeNode> attributeNodes;
            IEnumerable<VariableNode> variableNodes;
            IEnumerable<SDTVariableNode> sdtVariableNodes;
            StringBuilder stringBuilder;
            WebFormNode webFormNode;
            StringBuilder stringBuilderElseCode;
            string managementCustomVariable;
            if (!this.GetAllowRuntimeColumnSelectionValue())
                return null;
            // The three out sequences supply the grid's attribute, variable and SDT variable
            // columns, and they are used only when the call returns true.
            if (this.ShouldGenerateRuntimeColumnSelection(out attributeNodes, out variableNodes, out sdtVariableNodes))
            {
                stringBuilder = new StringBuilder();
                // The parent is read as a WebFormNode, and its GridColumn and GridConfiguration
                // property values name the variables that the generated loop iterates with and
                // over.
                webFormNode = this.GetParent() as WebFormNode;

                stringBuilder.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
                // Case branches are collected separately because they are emitted later, inside
                // the loop after the save call, while the Visible = true lines come first.
                stringBuilderElseCode = new StringBuilder();

                foreach (AttributeNode attributeNode in attributeNodes)
                {
                    // The IsVisibleVariable property names a variable that is set alongside
                    // Visible, and it is written only when UseExtendedGridUC is set.
                    managementCustomVariable = attributeNode.GetPropertyValueString("IsVisibleVariable");
                    stringBuilder.AppendLine(attributeNode.FullyQualifiedName + ".Visible = true");
                    if (this.UseExtendedGridUC)
                        stringBuilder.AppendLine(string.Format("&{0} = true", managementCustomVariable));
                    // The branch key must match the AttributeName stored in the configuration, and
                    // attributes use their plain name. For example, attribute CustomerName with
                    // GridColumn property Col yields Case &Col.AttributeName =!"CustomerName".
                    stringBuilderElseCode.AppendLine(string.Format("Case &{0}.AttributeName =!\"{1}\"", webFormNode.GetPropertyValueString("GridColumn"), attributeNode.Name));
                    stringBuilderElseCode.AppendLine(attributeNode.FullyQualifiedName + ".Visible = False");
                    if (this.UseExtendedGridUC)
                        stringBuilderElseCode.AppendLine(string.Format("&{0} = false", managementCustomVariable));
                }

                foreach (VariableNode variableNode in variableNodes)
                {
                    managementCustomVariable = variableNode.GetPropertyValueString("IsVisibleVariable");
                    stringBuilder.AppendLine("&" + variableNode.Name + ".Visible = true");
                    if (this.UseExtendedGridUC)
                        stringBuilder.AppendLine(string.Format("&{0} = true", (managementCustomVariable)));
                    // Variable columns are keyed with a leading ampersand, so variable Total
                    // matches AttributeName &Total and stays distinct from an attribute also named
                    // Total.
                    stringBuilderElseCode.AppendLine(string.Format("Case &{0}.AttributeName =!\"&{1}\"", webFormNode.GetPropertyValueString("GridColumn"), variableNode.Name));
                    stringBuilderElseCode.AppendLine(string.Format("&" + variableNode.Name + ".Visible = False"));
                    if (this.UseExtendedGridUC)
                        stringBuilderElseCode.AppendLine(string.Format("&{0} = false", managementCustomVariable));
                }

                foreach (SDTVariableNode sdtVariableNode in sdtVariableNodes)
                {
                    // SDT members read IsVisibleSDTVariable, not IsVisibleVariable, for their
                    // paired variable.
                    managementCustomVariable = sdtVariableNode.GetPropertyValueString("IsVisibleSDTVariable");
                    stringBuilder.AppendLine(sdtVariableNode.Variable.FullyQualifiedName + ".Visible = true");
                    if (this.UseExtendedGridUC)
                        stringBuilder.AppendLine(string.Format("&{0} = true", (managementCustomVariable)));
                    // SDT columns are keyed as SDT: followed by GetLevelProperty(), which is the
                    // third key form next to plain attribute names and &variable names.
                    stringBuilderElseCode.AppendLine(string.Format("Case &{0}.AttributeName =!\"SDT:{1}\"", webFormNode.GetPropertyValueString("GridColumn"), sdtVariableNode.GetLevelProperty()));
                    stringBuilderElseCode.AppendLine(sdtVariableNode.Variable.FullyQualifiedName + ".Visible = False");
                    if (this.UseExtendedGridUC)
                        stringBuilderElseCode.AppendLine(string.Format("&{0} = false", (managementCustomVariable)));
                }
                // The save call is emitted between the visible-true lines and the loop. It passes
                // the program name, the grid's InternalName and the configuration variable, and
                // the generated comment at the top says this step syncs the columns when the
                // program changed since they were saved.
                stringBuilder.AppendLine(string.Format("SELDAZOSaveGridConfiguration.Call(&Pgmname, !\"{0}\",&{1}, false)",
                    this.InternalName, webFormNode.GetPropertyValueString("GridConfiguration")));
                // For each saved column whose ShowAttribute is False, the generated Do Case hides
                // the matching column. A saved column with no matching branch stays visible.
                stringBuilder.AppendLine(string.Format("For &{0} in &{1}.{2}",
                    webFormNode.GetPropertyValueString("GridColumn"), webFormNode.GetPropertyValueString("GridConfiguration"), "GridColumns"));
                stringBuilder.AppendLine(string.Format("If &{0}.ShowAttribute = False", webFormNode.GetPropertyValueString("GridColumn")));
                stringBuilder.AppendLine("Do Case");
                // When all three sequences are empty, this adds only a blank line, leaving an
                // empty Do Case inside the loop.
                stringBuilder.AppendLine(stringBuilderElseCode.ToString());
                stringBuilder.AppendLine("EndCase");
                stringBuilder.AppendLine("EndIf");
                stringBuilder.AppendLine("EndFor");
                return stringBuilder.ToString();
            }
            return null;
        }

        // Emits a popup call to SELDAZOSelectColumns with the program name and the grid's
        // InternalName, followed by refresh.
        [BaseDesignerNodeMethodImplementer("SelectColumns")]
        public string GenerateSelectColumnsMethod()
        {
            // Returns null when runtime selection is off, when the extended grid control is used,
            // or when ShouldGenerateAllowRuntimeColumnSelection is false.
            if (!this.GetAllowRuntimeColumnSelectionValue() || this.UseExtendedGridUC || !ShouldGenerateAllowRuntimeColumnSelection())
                return null;
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(string.Format("SELDAZOSelectColumns.Popup(&Pgmname,!\"{0}\")", this.InternalName));
            stringBuilder.AppendLine("refresh");
            return stringBuilder.ToString();

        }


        [BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
        public string GenerateOnLineActivateEventSubroutine()
        {
            // Uses the same condition as GenerateOnLineActivateEventCode, so this returns a
            // subroutine with an empty body exactly when that method returns the event that calls
            // it.
            return AllowSelection && this.GenerateOnLineActivateEvent
                ? string.Empty
                : null;

        }

        [BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
        public string GenerateOnLineActivateEventCode()
        {
            // The event body is a Do of the subroutine, whose name is read from the
            // OnLineActivateSubroutine property value.
            return AllowSelection && this.GenerateOnLineActivateEvent
                ? string.Format("Do {0}", this.GetPropertyValueString("OnLineActivateSubroutine"))
                : null;
        }

        public override string GetMethod(MethodDefAttribute method)
        {

            // SwitchToGridView is intercepted here and yields code only when ContentViewEnabled is
            // set. Every other method name goes to the base implementation.
            if (method.Name.Equals("SwitchToGridView"))
            {
                return this.ContentViewEnabled ? this.GenerateSwitchGridViewCode() : null;
            }
            return base.GetMethod(method);
        }

        public string GenerateSwitchGridViewCode()
        {
            // The switch code comes from the grid's GridColumnsNode child, and without that child
            // null is returned.
            GridColumnsNode gridColumnsNode = this.GetChildByType<GridColumnsNode>();
            if (gridColumnsNode == null)
            {
                return null;
            }
            // The child appends into the builder, given a default label built from InternalName
            // and the content view options available to this grid.
            var code = new StringBuilder();
            ((IGridElementContent)gridColumnsNode).AddSwitchGridViewCode(GetSwitchGridViewCodeDefaultLabel(this.InternalName), this.GetAvailableContentViewOptions(), code);
            return code.ToString();
        }

    }
}
