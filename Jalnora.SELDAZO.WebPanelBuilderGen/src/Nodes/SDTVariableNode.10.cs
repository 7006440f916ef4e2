/*
 * Registers a designer node of kind SDTVariable through class attributes, and limits which node
 * types may be placed under it. The NodeDefinition attribute sets its display properties, and the
 * IconDef attributes list its icons. The ControlDef, VariableDef and MethodDef attributes give
 * name templates for the controls, variables and methods tied to the node, each containing the
 * {InternalName} placeholder. The class derives from BaseDesignerNode and implements a set of
 * generator, grid and column interfaces. Its rule for allowed child types depends on the node's
 * Readonly state.
 */
using System;
using System.Collections.Generic;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using LanviRa.Utils.KBObjectUtils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The caption is built from the Field property. The image is built from
    // ElementRelativePosition, Visible and Required, joined with colons. The internal name is
    // shown to the user as Control Name and placed after the Field property. Every ControlDef,
    // VariableDef and MethodDef template below contains {InternalName} and ends with the argument
    // true. The Variable control alone also lists an extra template, SDTVar_{InternalName}.
    [NodeDefinition("SDTVariable", false, "SDT", InternalNameVisible = true, InternalNameDescription = "Control Name", CaptionProperties = "Field", ImageProperties = "ElementRelativePosition:Visible:Required", ShowInternalNamePropertyAfter="Field")]
    [IconDef("SDTItemSameRowRequired")]
    [IconDef("InvisibleSDTItem")]
    [IconDef("SDTItemRequired")]
    [IconDef("SDTItemSameRow")]
    [IconDef("SDT")]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Literal, ControlVisibilityType_Enum.DesigningAndGenerationTime, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Literal, ControlVisibilityType_Enum.DesigningAndGenerationTime, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("LeftText", ControlType_Enum.Literal, ControlVisibilityType_Enum.DesigningAndGenerationTime, "{InternalName}_var_LeftText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Literal, ControlVisibilityType_Enum.DesigningAndGenerationTime, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RightText", ControlType_Enum.Literal, ControlVisibilityType_Enum.DesigningAndGenerationTime, "{InternalName}_var_RightText", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.DesigningAndGenerationTime, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("Iterator", VariableVisibilityType_Enum.DesigningAndGenerationTime, "{InternalName}_Iterator", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.DesigningAndGenerationTime, "{InternalName}_SourceDPItem", true)]
    [VariableDef("MatchCount", VariableVisibilityType_Enum.DesigningAndGenerationTime, "{InternalName}_MatchCount", true)]
    [ControlDef("Label", ControlType_Enum.Literal, ControlVisibilityType_Enum.DesigningAndGenerationTime, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Literal, ControlVisibilityType_Enum.DesigningAndGenerationTime, "{InternalName}", true, new string[] { "SDTVar_{InternalName}" })]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.DesigningAndGenerationTime, "{InternalName}_DynamicComboValues", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.StandardSub, MethodVisibilityType_Enum.DesigningAndGenerationTime, "&{InternalName}.CreateItem", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.AfterSubroutineComment, MethodVisibilityType_Enum.DesigningAndGenerationTime, "'{InternalName}_SetValues'", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Literal, ControlVisibilityType_Enum.DesigningAndGenerationTime, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Literal, ControlVisibilityType_Enum.DesigningAndGenerationTime, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Literal, ControlVisibilityType_Enum.DesigningAndGenerationTime, "Table_Container_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.DesigningAndGenerationTime, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.DesigningAndGenerationTime, "SelectionSummary_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.DesigningAndGenerationTime, "GridKey_{InternalName}", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.DesigningAndGenerationTime, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.DesigningAndGenerationTime, "IsVisibleSDTVar_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode,
                                   IElementRelativePosition,
                                   IWebFormGenerator,
                                   IAbstractWebFormGenerator,
                                   INodeIsVisibleProperty,
                                   INodeGetDefaultValue,
                                   IGridSDTVariableNode,
                                   IGridItem,
                                   IGetAvailableConditionalColumnClasses,
                                   ICustomizableColumn,
                                   IMethodsGenerator,
                                   IVariablesDefinitionGenerator,
                                   IVariablesGenerator,
                                   IStandardGridDataColumn,
                                   IStandardGridColumn
    {
        // This is an iterator, so nothing runs until the caller enumerates the result, and
        // Readonly is read at that moment rather than when the method is called. A sequence
        // obtained earlier and enumerated after Readonly changes reflects the new value. The
        // result is never empty: it holds one type when the node is not read-only and two when it
        // is.
        public IEnumerable<Type> GetAllowedChildTypes()
        {
            // Yielded first and without any condition, so ControlInfoNode is an allowed child in
            // every state.
            yield return typeof(ControlInfoNode);
            // With Readonly true the sequence is ControlInfoNode then PopOverNode; with it false
            // the iterator ends after ControlInfoNode.
            if (this.Readonly)
            {
                // PopOverNode is allowed as a child only on read-only nodes.
                yield return typeof(PopOverNode);
            }
        }
    }
}
