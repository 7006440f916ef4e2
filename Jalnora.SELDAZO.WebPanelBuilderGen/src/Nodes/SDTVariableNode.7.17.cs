/*
 * Describes a designer node for an SDT variable and the controls, variables and methods it can
 * declare, each under a key with a name template holding an {InternalName} placeholder.
 * GetAvailableControlTypes lists the child node types the node accepts. GetVariables turns the
 * node's flags and its parent grid into the form variables it needs. Both methods are lazy
 * iterators, so the properties they test are read only when a caller enumerates the result, not
 * when the method is called.
 */
using System;
using System.Collections.Generic;
using Artech.Genexus.Common;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The keys "IsVisibleSDTVariable", "GridKeySDT", "RowSelectionVariable" and
    // "SelectionSummaryVariable" are the same strings GetVariables passes to FormVariable, so
    // renaming a key here means renaming it there too.
    [ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NoGenerate, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NoGenerate, "{InternalName}_var_LeftText", true)]
    [ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NoGenerate, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NoGenerate, "SDTVar_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NoGenerate, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NoGenerate, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NoGenerate, "Table_Container_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NoGenerate, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NoGenerate, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NoGenerate, "TextBlock_var_Required_{InternalName}", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Private, "{InternalName}_SourceDPItem", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
    [NodeDefinition("SDTVariable", false, @"LanviRa.Resources.Icons, SDT", typeof(Icons)
        , InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Simple, MethodVisibilityType_Enum.Private, "&{InternalName}.CreateItem", true)]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboCategoryValue", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Compound, MethodVisibilityType_Enum.Private, "'{InternalName}_SetValues'", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
    {
        public IEnumerable<Type> GetAvailableControlTypes()
        {
            // ControlInfoNode is yielded in every case, so the sequence is never empty.
            yield return typeof(ControlInfoNode);

            // Readonly is checked only when enumeration reaches this point, so PopOverNode shows
            // up only if the node is read-only at that moment.
            if (Readonly)
            {
                yield return typeof(PopOverNode);
            }
        }

        /// <summary>
        /// Runs four independent checks in a fixed order, so it can yield any subset of up to four
        /// variables. For example, with Visible and NeedsIsVisibleVariable true, SelectedKey false,
        /// GenerateRowSelectionVariable true and no parent grid, it yields IsVisibleSDTVariable and
        /// then RowSelectionVariable. Each variable is a new Variable built from varParts.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(Variable varParts)
        {
            // Both conditions must hold, so a hidden node never gets the visibility flag variable.
            if (Visible && NeedsIsVisibleVariable())
            {
                Variable isVisibleVariable = new Variable(varParts);
                // This flag is the only variable typed directly as Boolean. The other three are
                // typed by DefineVariableBasedOnSDTITem.
                isVisibleVariable.Type = eDBType.Boolean;
                yield return new FormVariable(isVisibleVariable, "IsVisibleSDTVariable");
            }

            // SelectedKey alone is not enough; NeedShowGridKey must also be true.
            if (SelectedKey && NeedShowGridKey)
            {
                Variable gridKeyVariable = new Variable(varParts);
                DefineVariableBasedOnSDTITem(gridKeyVariable);
                yield return new FormVariable(gridKeyVariable, "GridKeySDT");
            }

            if (GenerateRowSelectionVariable)
            {
                Variable rowSelectionVariable = new Variable(varParts);
                DefineVariableBasedOnSDTITem(rowSelectionVariable);
                yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
            }

            // GetParent can return null when the node has no BaseGridNode above it. The null check
            // then skips the summary variable instead of calling ContainsGridItemInSummary.
            BaseGridNode parentGrid = GetParent<BaseGridNode>();
            if (parentGrid != null && parentGrid.ContainsGridItemInSummary(this))
            {
                Variable summaryVariable = new Variable(varParts);
                DefineVariableBasedOnSDTITem(summaryVariable);
                yield return new FormVariable(summaryVariable, "SelectionSummaryVariable");
            }
        }
    }
}
