/*
 * Declares the design-time metadata of an SDT variable node and produces the form variables it
 * needs. The class attributes register named controls, variables, methods and icons, each paired
 * with a name template built from {InternalName}. GetVariables yields FormVariable objects whose
 * second argument matches one of the VariableDef keys declared on this class. Because GetVariables
 * is an iterator, its conditions and the parent-grid lookup run only as the caller enumerates the
 * result, so the yielded set reflects the node's properties at that moment.
 */
using System;
using System.Collections.Generic;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using LanviRa.Resources;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first argument of each attribute is the key that code refers to. GetVariables tags its
    // results with four of the VariableDef keys listed here: IsVisibleSDTVariable, GridKeySDT,
    // RowSelectionVariable and SelectionSummaryVariable.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required", InternalNameVisible = false, InternalNameDescription = "Name")]
    [IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
    [ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AdvancedProperties, "SDTVar_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AdvancedProperties, "TextBlock_var_{InternalName}", true)]

    [ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AdvancedProperties, "{InternalName}_var_ContextHelpImage", true)]

    [ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AdvancedProperties, "{InternalName}_var_LeftText", true)]

    [ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AdvancedProperties, "{InternalName}_var_RightText", true)]

    [IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]

    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.AdvancedProperties, "IsVisibleSDTVar_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AdvancedProperties, "TextBlock_var_Required_{InternalName}", true)]
    [IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
    [ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AdvancedProperties, "Table_Container_{InternalName}", true)]


    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Static, MethodVisibilityType_Enum.AdvancedProperties, "'{InternalName}_SetValues'", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Instance, MethodVisibilityType_Enum.AdvancedProperties, "&{InternalName}.CreateItem", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.AdvancedProperties, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.AdvancedProperties, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.AdvancedProperties, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.AdvancedProperties, "{InternalName}_SourceDPItem", true)]

    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AdvancedProperties, "RunTimeSelector_TextBlock_{InternalName}", true)]

    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.AdvancedProperties, "GridKey_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.AdvancedProperties, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.AdvancedProperties, "SelectionSummary_{InternalName}", true)]

    [ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AdvancedProperties, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AdvancedProperties, "{InternalName}_ColumnsFilterSection", true)]
    [VariableDef("Iterator", VariableVisibilityType_Enum.AdvancedProperties, "{InternalName}_Iterator", true)]
    [VariableDef("MatchCount", VariableVisibilityType_Enum.AdvancedProperties, "{InternalName}_MatchCount", true)]

    [IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
    [IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
    {
        // Yields zero to four variables, one for each independent check, always in the same order:
        // visibility flag, grid key, row selection, then selection summary. Each check builds a
        // new Variable from the same varPart, so the yielded variables differ only in how their
        // type is set up and in the definition key they carry.
        public IEnumerable<FormVariable> GetVariables(string varPart)
        {
            // Row is visible variable.
            if (Visible && NeedsIsVisibleVariable())
            {
                var variable = new Variable(varPart);
                // Only the visibility variable gets an explicit BOOLEAN type; the other three are
                // shaped from the SDT item instead.
                variable.Type = eDBType.BOOLEAN;
                yield return new FormVariable(variable, "IsVisibleSDTVariable");
            }

            // Grid key SDT variable.
            if (SelectedKey && NeedShowGridKey)
            {
                var varKeyGridSDT = new Variable(varPart);
                // Both SelectedKey and NeedShowGridKey must be true before this runs.
                // DefineVariableBasedOnSDTITem sets up the key variable from the SDT item, just as
                // it does for the row selection and summary variables.
                DefineVariableBasedOnSDTITem(varKeyGridSDT);
                yield return new FormVariable(varKeyGridSDT, "GridKeySDT");
            }

            // This check does not depend on the grid-key check. A node that is both a selected key
            // and row-selectable therefore yields two variables, each a separate Variable
            // instance.
            if (GenerateRowSelectionVariable)
            {
                var variable = new Variable(varPart);
                DefineVariableBasedOnSDTITem(variable);
                yield return new FormVariable(variable, "RowSelectionVariable");
            }

            // The parent lookup runs only when enumeration reaches this point. If it returns null,
            // the summary variable is skipped and the sequence ends.
            BaseGridNode varGridNode = GetParent<BaseGridNode>();

            // Row selection summary variable.
            if (varGridNode != null && varGridNode.ContainsGridItemInSummary(this))
            {
                // This variable is emitted only when the parent grid reports this node as part of
                // its summary. Its type is taken from the SDT item, like the key and selection
                // variables.
                var variable = new Variable(varPart);
                DefineVariableBasedOnSDTITem(variable);
                yield return new FormVariable(variable, "SelectionSummaryVariable");
            }
        }
    }
}
