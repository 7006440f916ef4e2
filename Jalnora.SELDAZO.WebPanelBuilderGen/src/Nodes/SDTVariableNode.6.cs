/*
 * Generates variable definitions and initialization code for a designer node that shows one SDT
 * field as a form control. GetVariables adds the extended-control variables when the node uses a
 * dynamic combo, toggle or suggest control. GetVariableSDT and GetParentSDTAndLevel walk up the
 * node tree to find which SDT variable or KB reference owns the field. The Append methods write
 * generated statements into a caller's StringBuilder. AppendInitializationCode handles visibility,
 * then contextual help, then control info, while AppendLoadEventInitializationCode covers
 * contextual help in the load event.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using System.Reflection;
using System.Runtime.CompilerServices;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common.Helpers.Errors;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Interop;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Strings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.SDT;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Utils;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Attributes and Properties

    #region Attributes
    // The ControlDef, VariableDef and MethodDef entries pair a key with a name template containing
    // {InternalName}; GetControl below is called with keys such as Variable, ContextHelpImage and
    // ColumnsFilterSection, and GetVariables passes the VariableDef keys by name.
    [NodeDefinition("SDTVariable", false, "SDT", InternalNameVisible = true, InternalNameDescription = "Control Name", CaptionProperties = "Field", ImageProperties = "ElementRelativePosition:Visible:Required", ShowInternalNamePropertyAfter = "Field")]
    [IconDef("SDTItemSameRowRequired")]
    [IconDef("InvisibleSDTItem")]
    [IconDef("SDTItemRequired")]
    [IconDef("SDTItemSameRow")]
    [IconDef("SDT")]

    [ControlDef("ColumnsFilterSection", ControlType_Enum.CHILD, ControlVisibilityType_Enum.VISIBLE, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("LeftText", ControlType_Enum.CHILD, ControlVisibilityType_Enum.VISIBLE, "{InternalName}_var_LeftText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.CHILD, ControlVisibilityType_Enum.VISIBLE, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RightText", ControlType_Enum.CHILD, ControlVisibilityType_Enum.VISIBLE, "{InternalName}_var_RightText", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.CHILD, ControlVisibilityType_Enum.VISIBLE, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.CHILD, ControlVisibilityType_Enum.VISIBLE, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.CHILD, ControlVisibilityType_Enum.VISIBLE, "Table_Container_{InternalName}", true)]

    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.FORM_VARIABLE, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("Iterator", VariableVisibilityType_Enum.FORM_VARIABLE, "{InternalName}_Iterator", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.FORM_VARIABLE, "{InternalName}_SourceDPItem", true)]
    [VariableDef("MatchCount", VariableVisibilityType_Enum.FORM_VARIABLE, "{InternalName}_MatchCount", true)]

    [ControlDef("Label", ControlType_Enum.CHILD, ControlVisibilityType_Enum.VISIBLE, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.CHILD, ControlVisibilityType_Enum.VISIBLE, "{InternalName}", true, new string[] { "SDTVar_{InternalName}" })]

    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.FORM_VARIABLE, "GridKey_{InternalName}", true)]

    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.FORM_VARIABLE, "IsVisibleSDTVar_{InternalName}", true)]

    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.EVENT, MethodVisibilityType_Enum.WEB_METHOD, "&{InternalName}.CreateItem", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.FORM_METHOD, MethodVisibilityType_Enum.WEB_METHOD, "'{InternalName}_SetValues'", true)]

    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.FORM_VARIABLE, "S_{InternalName}", true)]

    #endregion
    #region Properties

    [ControlDef("GridSettingsContainer", ControlType_Enum.CHILD, ControlVisibilityType_Enum.VISIBLE, "{InternalName}_GridSettingsContainer", true)]

    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.FORM_VARIABLE, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.FORM_VARIABLE, "SelectionSummary_{InternalName}", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.FORM_VARIABLE, "{InternalName}_DynamicComboValue", true)]

    #endregion    
    #endregion
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
                                                                                                                        , IGridItem
                                                                                                                        , IGetAvailableConditionalColumnClasses
                                                                                                                        , Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn
                                                                                                                        , IMethodsGenerator, IVariablesDefinitionGenerator    // generate method and variable definition
                                                                                                                        , IVariablesGenerator    // generate variable value
                                                                                                                        , Jalnora.SELDAZO.Common.IStandardGridDataColumn
                                                                                                                        , Jalnora.SELDAZO.Common.IStandardGridColumn
    {
        #region Variables
        // Builds the extra variable definitions the node needs at generation time, combining them
        // with Union so duplicate definitions collapse.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<VariableDefinition> GetVariables()
        {
            // Starts empty, so a node with none of the three extended control types yields an
            // empty sequence rather than null.
            var variables = Enumerable.Empty<VariableDefinition>();
            Jalnora.Genexus.Common.Objects.Domain domain;
            // The boolean result is discarded; only the out domain is used, and it is handed to
            // the helper below.
            Jalnora.SELDAZO.Common.Helpers.EDBTypeHelper.IsBasedOnEnumeratedDomain(TypeInfo, out domain);
            // The string keys passed here match VariableDef keys declared on the class, so the
            // helper can resolve the generated names for the value, values, category, source item,
            // match count and iterator variables.
            if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType() || HasSuggestLanviRaControlType())
                variables = variables.Union(Jalnora.SELDAZO.Common.Helpers.LanviRaExtendedControlsHelper.GetExtendedControlValuesVariableDefinitions(base.Model, GetChildByType<ControlInfoNode>(), "SELDAZODynamicComboValue", "SELDAZODynamicComboValues"
                    , "SELDAZODynamicComboCategoryValue", "SELDAZODynamicComboSourceDPItem", "DomainElement"
                    , GetChildByType<ControlInfoNode>().DataSourceFrom, GetChildByType<ControlInfoNode>().ItemCategory.GetKBObject(base.Model).Name, domain, GetChildByType<ControlInfoNode>().DataProvider.GetKBObject(base.Model) as Jalnora.Genexus.Common.Objects.DataProvider
                    , "MatchCount", "Iterator"));
            return variables;
        }
        #endregion

        // True only when runtime column selection is allowed, the node has a GridNode ancestor
        // that iterates its rows, and the node sits before the first visible runtime-hidable
        // column; failing any check returns false.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool NeedsIsVisibleVariable()
        {
            if (AllowRuntimeColumnSelection)
            {
                GridNode grid = GetParent<GridNode>();
                if (grid != null && grid.IterateGrid && IsBeforeAFirstVisibleRuntimeHidableColumn)
                    return true;
            }
            return false;
        }

        // Resolves the ColumnsFilterSection control declared on the class, whose template is
        // {InternalName}_ColumnsFilterSection.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetColumnFiltersSectionControlName()
        {
            return GetControl("ColumnsFilterSection");
        }

        // Nesting under a grid is not enough: the nearest BaseGridNode is returned only when its
        // GridSDTVariables collection contains this node, otherwise null.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseGridNode GetBaseGridNodeIfInsideGrid()
        {
            BaseGridNode grid = GetParent<BaseGridNode>();
            if (grid != null && grid.GridSDTVariables.Contains(this))
                return grid;
            return null;
        }

        // A null reference gives null, and so does a resolved object that is not a KBObject,
        // because of the as cast.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Jalnora.Architecture.Common.Objects.KBObject GetSDTObjectFromReference(Jalnora.Architecture.Common.Objects.KBObjectReference objref)
        {
            if (objref == null)
                return null;
            return objref.GetKBObject(base.Model) as Jalnora.Architecture.Common.Objects.KBObject;
        }

        // Entry point that starts the SDT variable search from the parent SDT node, failing with a
        // designer exception naming the Field when there is none.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetVariableSDT()
        {
            BaseDesignerNode parentSDT = GetParentSDT();
            if (parentSDT == null)
                throw new WebPanelDesignerException(NTNativeResources.SDT_ParentSDT_NotFound + Field);
            return GetVariableSDT(parentSDT);
        }

        // Recursive dispatch on the node kind, ending at the first node that can name an SDT
        // variable.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            AttributesNode attributesNode = baseDesignerNode as AttributesNode;
            if (attributesNode != null)
            {
                BaseDesignerNode sourceSDTNode;
                // MustUseParentSDT can redirect the search to another node, and that redirection
                // wins over the attributes node's own SDT.
                if (SDTHandlingHelper.MustUseParentSDT(attributesNode, attributesNode.SDT, out sourceSDTNode))
                    return GetVariableSDT(sourceSDTNode);
                if (attributesNode.SDT != null)
                    return attributesNode.GetSDTVariable();
                // An attributes node with no SDT of its own defers to its parent SDT node.
                return GetVariableSDT(baseDesignerNode.GetParentSDT());
            }
            BaseGridNode grid = baseDesignerNode as BaseGridNode;
            if (grid != null)
                return grid.GetGridVariableSDT();
            LayoutContentNode layoutContentNode;
            // A layout content node without an SDT falls through to the empty-string result
            // instead of searching further up.
            if ((layoutContentNode = (baseDesignerNode as LayoutContentNode)) != null)
                if (layoutContentNode.SDT != null)
                    return layoutContentNode.GetSDTVariable();
            return string.Empty;
        }

        // Climbs one parent per call and returns the KB reference of the SDT or grid that owns the
        // node, with levelSDT set to the matching variable expression. For example, a node whose
        // parent is a GridColumnsNode under a BaseGridNode returns the grid's XRef with levelSDT
        // set to GetGridVariableSDT().
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Jalnora.Architecture.Common.Objects.KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            BaseGridNode parentGrid;
            AttributesNode parentAttributesNode;
            BaseGridNode parentParentGrid;
            LayoutContentNode parentLayoutContentNode;
            BaseGridNode grandparentGrid;

            // Reaching the root ends the recursion with a null reference and an empty level.
            if (node.GetParent() == null)
            {
                levelSDT = string.Empty;
                return null;
            }
            if (node.GetParent() is GridColumnsNode)
            {
                // If the grid-columns node is not under a BaseGridNode, control reaches the
                // recursive call at the end.
                if ((parentGrid = node.GetParent().GetParent() as BaseGridNode) != null)
                {
                    levelSDT = parentGrid.GetGridVariableSDT();
                    return parentGrid.XRef;
                }
            }
            else if ((parentAttributesNode = node.GetParent() as AttributesNode) != null)
            {
                // An attributes parent with its own SDT wins over any enclosing grid.
                if (parentAttributesNode.SDT != null)
                {
                    levelSDT = parentAttributesNode.GetSDTVariable();
                    return parentAttributesNode.SDT;
                }
                // An attributes node inside a free-style section takes the SDT of the grid that
                // holds the section.
                if (node.GetParent().GetParent() is FreeStyleSectionNode)
                {
                    if ((parentParentGrid = node.GetParent().GetParent().GetParent() as BaseGridNode) != null)
                    {
                        levelSDT = parentParentGrid.GetGridVariableSDT();
                        return parentParentGrid.XRef;
                    }
                }
                else if ((parentLayoutContentNode = node.GetParent().GetParent() as LayoutContentNode) != null)
                {
                    // A layout content node that has its own SDT returns that reference with an
                    // empty level, unlike the grid cases.
                    if (parentLayoutContentNode.SDT != null)
                    {
                        levelSDT = string.Empty;
                        return parentLayoutContentNode.SDT;
                    }
                    // Without its own SDT, the layout content node defers to a grid directly above
                    // it.
                    if ((grandparentGrid = node.GetParent().GetParent().GetParent() as BaseGridNode) != null)
                    {
                        levelSDT = grandparentGrid.GetGridVariableSDT();
                        return grandparentGrid.XRef;
                    }
                }
            }
            // No pattern matched at this level, so the search repeats from the parent, carrying
            // the out value up unchanged.
            return GetParentSDTAndLevel(node.GetParent(), out levelSDT);
        }

        // Load-event initialization currently consists only of the contextual help code.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            this.AppendContextualHelpLoadEventInitializationCode(sb);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
        {
            // Emits the help user-control load code only when a help value is set and the node
            // belongs to the WorkPanel part; unlike AppendContextualHelpInitializationCode it does
            // not check Visible or the enclosing container.
            if (!string.IsNullOrEmpty(ContextualHelpValue))
                if (this.GetParentPart().Part == WebFormGenerators_Enum.WorkPanel)
                    AppendContextHelpUserControlLoadCode(sb);
        }

        // Order of the generated statements: visibility first, then contextual help, then control
        // info.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendInitializationCode(StringBuilder sb)
        {
            AppendVisibilityInitializationCode(sb);
            AppendContextualHelpInitializationCode(sb);
            AppendControlInfoInitialization(sb);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            // Visible nodes and nodes directly inside a GridColumnsNode emit no visibility
            // statement.
            if (this.Visible)
                return;
            if (this.GetParent() is GridColumnsNode)
                return;
            // In the main part the table container is hidden when one is shown, so its whole
            // wrapper disappears; other parts always hide the variable control itself.
            if (this.GetParentPart().Part == WebFormGenerators_Enum.MainPart)
            {
                if (this.ShowTableContainer)
                    sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
                else
                    sb.AppendLine(GetControl("Variable") + ".Visible = False");
            }
            else
                sb.AppendLine(GetControl("Variable") + ".Visible = False");
        }

        // True when IsInsideParentType reports a GridColumnsNode or FreeStyleSectionNode; for such
        // nodes the WorkPanel help code is left to the load-event path.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ContextHelpIsInitializedInLoadEvent()
        {
            return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
        }

        // Writes help setup only for visible nodes with a help value; the statement depends on the
        // part and on whether the node is a grid column.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            if (!string.IsNullOrEmpty(ContextualHelpValue) && Visible)
            {
                // The part is read once and reused by both branches below.
                Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum part = GetParentPart().Part;
                if (part == WebFormGenerators_Enum.MainPart)
                {
                    // A grid column has no separate help image, so the help is built into the
                    // column title; elsewhere the ContextHelpImage control's tooltip carries it.
                    if (GetParent() is GridColumnsNode)
                    {
                        sb.AppendLine(GetControl("Variable") + ".TitleFormat = 3");
                        // ContextualHelpValue is concatenated as an expression into the generated
                        // code and passed through LanviRaEncodeForHtmlAttribute.Udp at run time,
                        // while GetDescriptionValue() is inserted directly into the title markup.
                        sb.AppendLine(GetControl("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
                    }
                    else
                        sb.AppendLine(GetControl("ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
                }
                else if (!ContextHelpIsInitializedInLoadEvent() && part == WebFormGenerators_Enum.WorkPanel)
                    AppendContextHelpUserControlLoadCode(sb);
            }
        }
    }
}
