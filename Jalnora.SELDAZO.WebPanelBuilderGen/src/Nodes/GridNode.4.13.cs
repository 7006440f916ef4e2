/*
 * GridNode produces source-text bodies for the named methods that its MethodDef attributes
 * declare, and each generator is tied to one declaration by the matching name in its
 * BaseDesignerNodeMethodImplementer attribute. Every generator returns null when its feature flags
 * rule the method out. Otherwise it builds the body with a StringBuilder from node and web-form
 * property values. GetMethod intercepts only SwitchToGridView, which goes through
 * GenerateSwitchGridViewCode, and passes every other definition to the base class. The two
 * OnLineActivate generators test the same condition, so the event's "Do" call and the subroutine
 * it targets are produced together or not at all.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using Jalnora.Architecture.Common.Description;
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.Architecture.UI.Framework.Helper;
    using Jalnora.Architecture.UI.Framework.Objects;
    using Jalnora.Architecture.UI.Framework.Services;
    using Jalnora.Common.Helpers;
    using Jalnora.Common.Helpers.Structure;
    using Jalnora.Core.Extensions;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.Common.Properties;
    using Jalnora.Common.Controls;
    using Jalnora.SELDAZO.ObjectDesigner;
    
    // Every name template below substitutes the node's InternalName, so a grid named Grid1 gets
    // variables such as GridOrders_Grid1 and controls such as Export_Grid1. ExtendedGridUC and
    // OrderByUC resolve to the same control name, and the ColumnOrderChanged and OrderByUCClick
    // events both hang off that control.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription="Name", CaptionProperties="InternalName", ManagesChildrenSet=true)]
    [CodeParseHelper.MethodDef("ApplyFreezeColumnTitles",CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.GenerateIfDefined, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [CodeParseHelper.MethodDef("SwitchToGridView",CodeParseHelper.MethodType_Enum.Normal, CodeParseHelper.MethodVisibilityType_Enum.GenerateEvenIfUndefined, "'ToggleContentView_{InternalName}'", true)]
    [CodeParseHelper.MethodDef("ColumnOrderChanged",CodeParseHelper.MethodType_Enum.Normal, CodeParseHelper.MethodVisibilityType_Enum.GenerateIfDefined, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [CodeParseHelper.MethodDef("ExportEvent",CodeParseHelper.MethodType_Enum.Normal, CodeParseHelper.MethodVisibilityType_Enum.GenerateIfDefined, "'Export_{InternalName}'", true)]
    [CodeParseHelper.MethodDef("ExportToCsvEvent",CodeParseHelper.MethodType_Enum.Normal, CodeParseHelper.MethodVisibilityType_Enum.GenerateIfDefined, "'ExportToCsv_{InternalName}'", true)]
    [CodeParseHelper.MethodDef("ImportFromCsv",CodeParseHelper.MethodType_Enum.Normal, CodeParseHelper.MethodVisibilityType_Enum.GenerateIfDefined, "'ImportFromCsv_{InternalName}'", true)]
    [CodeParseHelper.MethodDef("ApplyGridConfiguration",CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.GenerateIfDefined, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [CodeParseHelper.MethodDef("HideShowColumns",CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.GenerateIfDefined, "'E_HideShowColumns({InternalName})'", true)]
    [CodeParseHelper.MethodDef("OnLineActivateSubroutine",CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
    [CodeParseHelper.MethodDef("OnLineActivateEvent",CodeParseHelper.MethodType_Enum.Normal, CodeParseHelper.MethodVisibilityType_Enum.GenerateIfDefined, "{InternalName}.OnLineActivate", true)]
    [CodeParseHelper.MethodDef("OrderByUCClick",CodeParseHelper.MethodType_Enum.Normal, CodeParseHelper.MethodVisibilityType_Enum.GenerateIfDefined, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [CodeParseHelper.MethodDef("SelectColumns",CodeParseHelper.MethodType_Enum.Normal, CodeParseHelper.MethodVisibilityType_Enum.GenerateIfDefined, "'E_SelectColumns({InternalName})'", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.GenerateIfDefined, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.GenerateIfDefined, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.GenerateIfDefined, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.GenerateIfDefined, "GridOrder_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.GenerateIfDefined, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.GenerateIfDefined, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.GenerateIfDefined, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.GenerateIfDefined, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.GenerateIfDefined, "GridMetadata_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.GenerateIfDefined, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.GenerateIfDefined, "ExcelErr_{InternalName}", true)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.GenerateIfDefined, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.Standard, ControlVisibilityType_Enum.GenerateIfDefined, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Standard, ControlVisibilityType_Enum.GenerateIfDefined, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.GenerateIfDefined, "Export_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.GenerateIfDefined, "ExportToCsv_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.Standard, ControlVisibilityType_Enum.GenerateIfDefined, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Standard, ControlVisibilityType_Enum.GenerateIfDefined, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Standard, ControlVisibilityType_Enum.GenerateIfDefined, "ColumnFilterSections_{InternalName}", false)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {        
        
        /// <summary>
        /// Generates the code for the GenerateHideShowColumnsMethod method.
        /// GenerateHideShowColumnsMethod()
        /// 
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("HideShowColumns")]
        public string GenerateHideShowColumnsMethod()
        {
            // These three sequences are assigned only when ShouldGenerateRuntimeColumnSelection
            // runs. Because && short-circuits, that happens only after
            // GetAllowRuntimeColumnSelectionValue returns true, and they are read only inside that
            // branch.
            IEnumerable<AttributeNode> attributesWithSecurityDefinitions;
            IEnumerable<VariableNode> variablesWithSecurityDefinitions;
            IEnumerable<SDTVariableNode> sdtVariablesWithSecurityDefinition;
            if (this.GetAllowRuntimeColumnSelectionValue() == true && this.ShouldGenerateRuntimeColumnSelection(out attributesWithSecurityDefinitions, out variablesWithSecurityDefinitions, out sdtVariablesWithSecurityDefinition) == true)
            {
                // visibleCode first makes every secured column visible and later receives the save
                // call and the hiding loop. nonVisibleCode collects the Case branches that go
                // inside that loop's Do Case.
                StringBuilder visibleCode = new StringBuilder();
                // The web form supplies the names of the GridColumn and GridConfiguration
                // variables used in the emitted text. Because the result of the "as" cast is
                // dereferenced directly, this branch needs Form to be a WebFormNode.
                WebFormNode webform = this.Form as WebFormNode;
                // This text is emitted into the generated body as a comment line. It is not a
                // comment of this C# code.
                visibleCode.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
                StringBuilder nonVisibleCode = new StringBuilder();
                foreach (var attribute in attributesWithSecurityDefinitions)
                {
                    // The column is made visible through its Attribute property as passed through
                    // LightGXName, which is not necessarily the node's own Name.
                    visibleCode.AppendLine(attribute.GetPropertyValueStringOrEmpty("Attribute").LightGXName() + ".Visible = true");
                    // With the extended grid control, each column's IsVisibleVariable is also set,
                    // so that variable matches the column's Visible state.
                    if (this.UseExtendedGridUC == true)
                    {
                        visibleCode.AppendLine("&" + attribute.GetPropertyValueStringOrEmpty("IsVisibleVariable") + " = true");
                    }
                    // Attribute columns are matched by their plain name. For example, with
                    // GridColumn set to "GridColumn" and an attribute named CustomerName, this
                    // emits Case &GridColumn.AttributeName =!"CustomerName".
                    nonVisibleCode.AppendLine("Case &" + webform.GetPropertyValueStringOrEmpty("GridColumn") + ".AttributeName =!\"" + attribute.Name + "\"");
                    nonVisibleCode.AppendLine(attribute.GetPropertyValueStringOrEmpty("Attribute").LightGXName() + ".Visible = False");
                    if (this.UseExtendedGridUC == true)
                    {
                        nonVisibleCode.AppendLine("&" + attribute.GetPropertyValueStringOrEmpty("IsVisibleVariable") + " = false"); 
                    }
                }
                foreach (var variable in variablesWithSecurityDefinitions)
                {
                    // The visibility line uses VariableName, while the Case key below uses the
                    // node's Name property.
                    visibleCode.AppendLine("&" + variable.VariableName + ".Visible = true");
                    if (this.UseExtendedGridUC == true)
                    {
                        visibleCode.AppendLine("&" + variable.GetPropertyValueStringOrEmpty("IsVisibleVariable") + " = true");
                    }
                    // Variable columns are matched by "&" plus the variable's Name. For example, a
                    // variable named Total gives the key "&Total", which keeps it apart from an
                    // attribute named Total.
                    nonVisibleCode.AppendLine("Case &" + webform.GetPropertyValueStringOrEmpty("GridColumn") + ".AttributeName =!\"&" + variable.Name + "\"");
                    nonVisibleCode.AppendLine("&" + variable.VariableName + ".Visible = False");
                    if (this.UseExtendedGridUC == true)
                    {
                        nonVisibleCode.AppendLine("&" + variable.GetPropertyValueStringOrEmpty("IsVisibleVariable") + " = false");
                    }
                }
                foreach (var sdtVariable in sdtVariablesWithSecurityDefinition)
                {
                    // SDT columns read the Variable and IsVisibleSDTVariable properties instead of
                    // Attribute and IsVisibleVariable.
                    visibleCode.AppendLine(sdtVariable.GetPropertyValueStringOrEmpty("Variable").LightGXName() + ".Visible = true");
                    if (this.UseExtendedGridUC == true)
                    {
                        visibleCode.AppendLine("&" + sdtVariable.GetPropertyValueStringOrEmpty("IsVisibleSDTVariable") + " = true");
                    }
                    // SDT columns are matched by the prefix "SDT:" plus the node name. For
                    // example, Lines gives "SDT:Lines".
                    nonVisibleCode.AppendLine("Case &" + webform.GetPropertyValueStringOrEmpty("GridColumn") + ".AttributeName =!\"SDT:" + sdtVariable.Name + "\"");
                    nonVisibleCode.AppendLine(sdtVariable.GetPropertyValueStringOrEmpty("Variable").LightGXName() + ".Visible = False");
                    if (this.UseExtendedGridUC == true)
                    {
                        nonVisibleCode.AppendLine("&" + sdtVariable.GetPropertyValueStringOrEmpty("IsVisibleSDTVariable") + " = false");
                    }
                }
                // This emitted call runs after every secured column has been made visible. It
                // passes the program name, this grid's qualified name and the grid configuration
                // variable.
                visibleCode.AppendLine("SELDAZOSaveGridConfiguration.Call(&Pgmname, !\"" + this.QualifiedName + "\",&" + webform.GetPropertyValueStringOrEmpty("GridConfiguration") + ", false)");
                // The emitted loop walks the saved GridColumns and hides only those whose
                // ShowAttribute is False. Because all columns were first set visible, visibility
                // left over from earlier runs is reset before the saved choice is applied.
                visibleCode.AppendLine("For &" + webform.GetPropertyValueStringOrEmpty("GridColumn") + " in &" + webform.GetPropertyValueStringOrEmpty("GridConfiguration") + ".GridColumns");
                visibleCode.AppendLine("If &" + webform.GetPropertyValueStringOrEmpty("GridColumn") + ".ShowAttribute = False");
                visibleCode.AppendLine("Do Case");
                // The Case branches collected above are inserted between Do Case and EndCase.
                // Their order follows the attributes, then the variables, then the SDT variables.
                visibleCode.AppendLine(nonVisibleCode.ToString());
                visibleCode.AppendLine("EndCase");
                visibleCode.AppendLine("EndIf");
                visibleCode.AppendLine("EndFor");
                return visibleCode.ToString();
            }
            // No body is produced when runtime column selection is off or
            // ShouldGenerateRuntimeColumnSelection returns false.
            return null;
        }
        
        /// <summary>
        /// Generates the code for the GenerateSelectColumnsMethod method.
        /// GenerateSelectColumnsMethod()
        /// 
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("SelectColumns")]
        public string GenerateSelectColumnsMethod()
        {
            StringBuilder sb = new StringBuilder();
            // A body is generated only when runtime column selection is allowed, the grid does not
            // use the extended grid control, and ShouldGenerateAllowRuntimeColumnSelection returns
            // true.
            if (this.GetAllowRuntimeColumnSelectionValue() == true && this.UseExtendedGridUC == false && this.ShouldGenerateAllowRuntimeColumnSelection() == true)
            {
                // The emitted code opens the column selection popup for this program and grid,
                // keyed by the grid's qualified name. It then refreshes, so the choices made in
                // the popup are applied.
                sb.AppendLine("SELDAZOSelectColumns.Popup(&Pgmname,!\"" + this.QualifiedName + "\")");
                sb.AppendLine("refresh");
                return sb.ToString();
            }
            return null;
        }
        
        /// <summary>
        /// Generates the code for the GenerateOnLineActivateEventSubroutine method.
        /// GenerateOnLineActivateEventSubroutine()
        /// 
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
        public string GenerateOnLineActivateEventSubroutine()
        {
            // This is the same condition that GenerateOnLineActivateEventCode tests, so the
            // subroutine exists whenever the event body calls it.
            if ((AllowSelection && GenerateOnLineActivateEvent))
            {
                // An empty string differs from null here. It yields a subroutine with an empty
                // body instead of no subroutine.
                return string.Empty;
            }
            else
            {
                return null;
            }
        }
        
        /// <summary>
        /// Generates the code for the GenerateOnLineActivateEventCode method.
        /// GenerateOnLineActivateEventCode()
        /// 
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
        public string GenerateOnLineActivateEventCode()
        {
            if ((AllowSelection && GenerateOnLineActivateEvent))
            {
                // The target name comes from GetMethodName for the OnLineActivateSubroutine
                // definition, whose template is 'U_OnLineActivate({InternalName})'.
                return string.Format("Do {0}", this.GetMethodName("OnLineActivateSubroutine"));
            }
            else
            {
                return null;
            }
        }
        
        // Only SwitchToGridView is handled here. Every other method definition keeps the base
        // class behaviour.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetMethod(CodeParseHelper.MethodDefAttribute method)
        {            
            if (method.Name == "SwitchToGridView")
            {
                // When content view switching is off, the method produces no body, even though its
                // definition has visibility GenerateEvenIfUndefined.
                if (this.AllowContentViewSwitch == false)
                {
                        return null;
                }
                return this.GenerateSwitchGridViewCode();
            }
            return base.GetMethod(method);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GenerateSwitchGridViewCode()
        {
            // The switch code is built by the grid's GridColumnsNode child. Without that child
            // there is nothing to generate, so the method returns null.
            GridColumnsNode gridColumnsNode = this.GetChildByType<GridColumnsNode>();
            if (gridColumnsNode == null)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();

            // AddSwitchGridViewCode appends into sb using the grid's qualified name and the
            // content view options from GetAvailableContentViewOptions. If it appends nothing, an
            // empty string is returned instead of null.
            gridColumnsNode.AddSwitchGridViewCode(this.QualifiedName.ToString(), this.GetAvailableContentViewOptions(), sb);
                                
            return sb.ToString();
        }
    }
}
