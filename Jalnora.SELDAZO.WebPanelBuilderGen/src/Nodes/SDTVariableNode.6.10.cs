/*
 * Supplies the form variables and the conditional column classes for an SDT variable node on a web
 * panel, as one part of the partial SDTVariableNode class. The class attributes register named
 * controls, variables, methods and icons, each with a name template containing {InternalName}, and
 * GetVariables refers to four of those variable keys when it yields variables. Both members are
 * lazy iterators, so nothing is created until the caller enumerates them. Each yielded item
 * depends only on node properties read at that moment.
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
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The keys declared here are the ones other code looks up. GetVariables below passes
    // IsVisibleSDTVariable, GridKeySDT, RowSelectionVariable and SelectionSummaryVariable, so
    // renaming one of these keys here must be matched there.
    [ControlDef("Label", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.PrivatelyReferenced, "TextBlock_var_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.PrivatelyReferenced, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.PrivatelyReferenced, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.PrivatelyReferenced, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.PrivatelyReferenced, "{InternalName}_var_RightText", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.PrivatelyReferenced, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.PrivatelyReferenced, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("TableContainer", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.PrivatelyReferenced, "Table_Container_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.PrivatelyReferenced, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.PrivatelyReferenced, "SelectionSummary_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.PrivatelyReferenced, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("Iterator", VariableVisibilityType_Enum.PrivatelyReferenced, "{InternalName}_Iterator", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.PrivatelyReferenced, "S_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.PrivatelyReferenced, "GridKey_{InternalName}", true)]
    [VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.PrivatelyReferenced, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.PrivatelyReferenced, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.PrivatelyReferenced, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("MatchCount", VariableVisibilityType_Enum.PrivatelyReferenced, "{InternalName}_MatchCount", true)]
    [VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.PrivatelyReferenced, "{InternalName}_SourceDPItem", true)]
    [ControlDef("Variable", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.PrivatelyReferenced, "SDTVar_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Object, MethodVisibilityType_Enum.PrivatelyReferenced, "&{InternalName}.CreateItem", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Procedure, MethodVisibilityType_Enum.PrivatelyReferenced, "'{InternalName}_SetValues'", true)]
    [IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
    [IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
    [IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
    [IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
    [IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons),
        InternalNameVisible = false,
        InternalNameDescription = "Name",
        ImageProperties = "ElementRelativePosition:Visible:Required",
        CaptionProperties = "SDT:Field")]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition,
        IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem,
        IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridColumn, IStandardGridDataColumn
    {

        #region IVariablesGenerator Members

        // Each of the four checks is independent, so enumeration yields anywhere from zero to four
        // variables. They come in a fixed order: visibility flag, grid key, row selection, then
        // selection summary. Every Variable is created against varPart, and each condition is
        // evaluated only as the caller advances through the sequence.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(IVariablesParentPart varPart)
        {
            // Both conditions must hold. A node that is not Visible gets no visibility flag even
            // if NeedsIsVisibleVariable returns true.
            if (Visible && NeedsIsVisibleVariable())
            {
                Variable variable = new Variable(varPart);
                // The visibility variable is a plain boolean, unlike the other three, which take
                // their definition from the SDT item.
                variable.Type = eDBType.BOOLEAN;
                yield return new FormVariable(variable, "IsVisibleSDTVariable");
            }

            // The grid key variable needs SelectedKey and NeedShowGridKey together. Either one
            // alone yields nothing.
            if (SelectedKey && NeedShowGridKey)
            {
                Variable variable = new Variable(varPart);
                // The grid key, row selection and summary variables all share this definition
                // step, so all three are defined the same way from the SDT item.
                DefineVariableBasedOnSDTITem(variable);
                yield return new FormVariable(variable, "GridKeySDT");
            }

            if (GenerateRowSelectionVariable)
            {
                Variable variable = new Variable(varPart);
                DefineVariableBasedOnSDTITem(variable);
                yield return new FormVariable(variable, "RowSelectionVariable");
            }

            // GetParent can return null, and the null check then skips the summary variable
            // instead of calling ContainsGridItemInSummary on a missing grid.
            BaseGridNode grid = GetParent<BaseGridNode>();
            if (grid != null && grid.ContainsGridItemInSummary(this))
            {
                Variable variable = new Variable(varPart);
                DefineVariableBasedOnSDTITem(variable);
                yield return new FormVariable(variable, "SelectionSummaryVariable");
            }
        }

        #endregion

        #region IGetAvailableConditionalColumnClasses Members

        // ControlInfoNode is offered for every node, and PopOverNode is added only when the node
        // is Readonly. A read-only node therefore yields two types and an editable one yields one.
        IEnumerable<Type> IGetAvailableConditionalColumnClasses.GetAvailableConditionalClasses()
        {
            yield return typeof(ControlInfoNode);

            if (this.Readonly)
            {
                yield return typeof(PopOverNode);
            }
        }

        #endregion
    }
}
