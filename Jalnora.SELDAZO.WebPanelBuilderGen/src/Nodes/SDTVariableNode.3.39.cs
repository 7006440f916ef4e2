/*
 * Holds one part of an SDT-variable designer node: it finds which SDT and level the node reads
 * from, and it writes generated code lines into a StringBuilder. GetVariableSDT and
 * GetParentSDTAndLevel both climb the designer tree through attributes, grid and layout-content
 * ancestors. GetVariableSDT returns a qualified name, and GetParentSDTAndLevel returns an SDT
 * reference and a level name. The initialization methods emit visibility and contextual-help code,
 * branching on the web form's generator (Classic or Html5) and on whether the node sits under grid
 * columns or a free-style section. IsControlInfo and IsDynamicControlInfo read the control type
 * from a ControlInfoNode child, falling back to the SDT item's domain or attribute properties.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using LanviRa.BuildCommon;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ControlDef and VariableDef attributes declare the controls and variables this node
    // contributes to the generated panel, each with a name pattern containing the {InternalName}
    // placeholder.
    [NodeDefinition("SDTVariable",
        false,
        "LanviRa.Resources.Icons, SDT",
        typeof(Icons),
        InternalNameVisible = false,
        InternalNameDescription = "Name",
        CaptionProperties = "SDT:Field")]

    [ControlDef("ContextHelpImage", ControlType_Enum.Variable, ControlVisibilityType_Enum.ChildNode, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("TableContainer", ControlType_Enum.Variable, ControlVisibilityType_Enum.ChildNode, "Table_Container_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Variable, ControlVisibilityType_Enum.ChildNode, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Variable, ControlVisibilityType_Enum.ChildNode, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Variable, ControlVisibilityType_Enum.ChildNode, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.Variable, ControlVisibilityType_Enum.ChildNode, "{InternalName}_var_RightText", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.ChildNode, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ChildNode, "S_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.ChildNode, "GridKey_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Variable, ControlVisibilityType_Enum.ChildNode, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Variable, ControlVisibilityType_Enum.ChildNode, "{InternalName}_var_LeftText", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ChildNode, "SelectionSummary_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Variable, ControlVisibilityType_Enum.ChildNode, "SDTVar_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode,
                                          INoSkip,
                                          IWebFormGenerator,
                                          INodeIsVisibleProperty,
                                          INodeGetDefaultValue,
                                          IVariablesGenerator,
                                          IGridSDTVariableNode,
                                          IGridItem,
                                          IGetAvailableConditionalColumnClasses
    {
        // Resolves the reference against Instance.Model and returns it only if the resolved object
        // is an SDT. Returns null for a null reference or for any other object type.
        public SDT GetSDTFromReference(KBObjectReference objref)
        {
            KBObject sdtObject = null;
            if (objref != null)
            {
                // The resolved object is kept as a KBObject so the type test below can reject
                // non-SDT objects without throwing.
                sdtObject = objref.GetObject(Instance.Model);
                if (sdtObject is SDT)
                    return (sdtObject as SDT);
            }
            return null;
        }

        public string GetVariableSDT()
        {
            // The search for the qualified name starts at the direct parent, not at this node.
            BaseDesignerNode sdtNode = this.ParentDesignerNode as BaseDesignerNode;
            // A parent that is missing or is not a BaseDesignerNode is reported as invalid
            // content, with the node's Field in the message.
            if (sdtNode == null)
                throw new WebPanelDesignerException(String.Format(Messages.Message_Invalid_Content, Field));
            return GetVariableSDT(sdtNode);
        }

        // Recursive climb. An AttributesNode with a level name, or a grid with InaccessibleData
        // set, defers to its own parent. A layout content with a BaseWebPanelSDT answers directly.
        // For example, a grid with accessible data returns its QualifiedName even when it was
        // reached from a levelled attributes node below it.
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            BaseGridNode gridNode;
            AttributesNode attributesNode;
            LayoutContentNode layoutContentNode;
            if (baseDesignerNode is AttributesNode)
            {
                attributesNode = baseDesignerNode as AttributesNode;
                // An attributes node without a level name is the SDT's top level, so its own
                // qualified name is the answer.
                if (String.IsNullOrEmpty(attributesNode.LevelName))
                    return attributesNode.QualifiedName;
                return this.GetVariableSDT(attributesNode.ParentDesignerNode as BaseDesignerNode);
            }
            else if (baseDesignerNode is BaseGridNode)
            {
                gridNode = baseDesignerNode as BaseGridNode;
                // When the grid's data is accessible, its name qualifies the variable; otherwise
                // the search continues upward.
                if (!gridNode.InaccessibleData)
                    return gridNode.QualifiedName;
                return this.GetVariableSDT(gridNode.ParentDesignerNode as BaseDesignerNode);
            }
            else if (baseDesignerNode is LayoutContentNode)
            {
                layoutContentNode = baseDesignerNode as LayoutContentNode;
                if (layoutContentNode.BaseWebPanelSDT != null)
                    return layoutContentNode.QualifiedName;
            }
            // Reached for any other node type, for a null node (the is tests fail on null), and
            // for a layout content without its own SDT.
            return String.Empty;
        }

        // Walks up through Parent until some ancestor supplies the SDT reference, and outputs the
        // matching level name through levelSDT. A root node (no parent) yields null and an empty
        // level. Ancestors that match no case below are skipped by recursing on the parent.
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            LayoutContentNode ancestralLayoutContentNode;
            BaseGridNode ancestralBaseGridNode;
            BaseGridNode gridNode;
            AttributesNode at;
            if (node.Parent == null)
            {
                levelSDT = String.Empty;
                return null;
            }
            else if (node.Parent is GridColumnsNode)
            {
                // A node inside a grid's columns collection takes the SDT and level of the grid
                // two levels up.
                ancestralBaseGridNode = node.Parent.Parent as BaseGridNode;
                levelSDT = ancestralBaseGridNode.LevelName;
                return ancestralBaseGridNode.SDT;
            }
            else if ((at = (node.Parent as AttributesNode)) != null)
            {
                // An attributes parent that carries its own SDT wins over anything further up.
                if (at.SDT != null)
                {
                    levelSDT = at.LevelName;
                    return at.SDT;
                }
                else if (node.Parent.Parent is FreeStyleSectionNode)
                {
                    // Attributes inside a free-style section take the SDT of the grid that owns
                    // the section, three levels up.
                    gridNode = node.Parent.Parent.Parent as BaseGridNode;
                    levelSDT = gridNode.LevelName;
                    return gridNode.SDT;
                }
                else if ((ancestralLayoutContentNode = (node.Parent.Parent as LayoutContentNode)) != null)
                {
                    // A layout content without its own SDT is treated as belonging to the grid
                    // above it.
                    if (ancestralLayoutContentNode.BaseWebPanelSDT == null)
                    {
                        gridNode = node.Parent.Parent.Parent as BaseGridNode;
                        levelSDT = gridNode.LevelName;
                        return gridNode.SDT;
                    }
                    // The web panel's own SDT is read at its top level, hence the empty level
                    // name.
                    levelSDT = String.Empty;
                    return ancestralLayoutContentNode.BaseWebPanelSDT;
                }
            }
            return GetParentSDTAndLevel(node.Parent as BaseDesignerNode, out levelSDT);
        }

        // Only the contextual-help part of the initialization runs in the load event.
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            AppendContextualHelpLoadEventInitializationCode(sb);
        }

        private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
        {
            // Unlike AppendContextualHelpInitializationCode, this check does not look at Visible
            // and emits only for the Html5 generator.
            if (!String.IsNullOrEmpty(ContextualHelpValue) &&
                ((Instance.WebForm as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Html5))
            {
                AppendContextHelpUserControlLoadCode(sb);
            }
        }

        internal void AppendInitializationCode(StringBuilder sb)
        {
            // Visibility lines are emitted before the contextual-help lines.
            AppendVisibilityInitializationCode(sb);
            AppendContextualHelpInitializationCode(sb);
        }

        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            // A visible node emits nothing here, and a node directly under grid columns is also
            // skipped.
            if (!Visible)
            {
                if (!(this.ParentNode is GridColumnsNode))
                {
                    // With the Classic generator outside a free-style grid, the container table is
                    // hidden. Otherwise the variable control itself gets Visible = False.
                    if ((Instance.WebForm as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic && !IsInsideFreeStyleGrid)
                        AddLineWithSemiColonToEnd(sb, String.Concat(GetTableContainerControlName(), ".Visible = False"));
                    else
                        AddLineWithSemiColonToEnd(sb, String.Concat(GetControl("Variable"), ".Visible = False"));
                }
            }
        }

        // True when any ancestor is a grid-columns or free-style-section node. Help for such nodes
        // is left to the load-event path.
        private Boolean ContextHelpIsInitializedInLoadEvent()
        {
            return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
        }

        internal void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            WebFormGenerators_Enum aspNetVersion;

            // Help is emitted only when a help value exists and the node is visible.
            if (!String.IsNullOrEmpty(ContextualHelpValue) && Visible)
            {
                aspNetVersion = (Instance.WebForm as WebFormNode).WebFormGenerator;
                if (aspNetVersion == WebFormGenerators_Enum.Classic)
                {
                    // In a Classic grid column, the help cannot use a separate image, so it is
                    // placed in the column title as HTML. The description goes in a left-floating
                    // div, and the help text goes in an attribute encoded by
                    // LanviRaEncodeForHtmlAttribute.
                    if (this.ParentNode is GridColumnsNode)
                    {
                        AddLineWithSemiColonToEnd(sb, GetControl("Variable") + ".TitleFormat = 3");
                        AddLineWithSemiColonToEnd(sb, String.Concat(GetControl("Variable"), ".Title = '<div class=\"LanviRaSection_FloatLeft\">", Description, "</div><div class=\"K2BContextHelp\" title=\"' + ", "LanviRaEncodeForHtmlAttribute.Udp(", ContextualHelpValue, ") + '\"/>'"));
                    }
                    else
                        AddLineWithSemiColonToEnd(sb, GetControl("ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
                }
                else
                {
                    // For non-Classic generators, only Html5 emits code here, and only when the
                    // node is not under grid columns or a free-style section.
                    if (!ContextHelpIsInitializedInLoadEvent() && aspNetVersion == WebFormGenerators_Enum.Html5)
                        AppendContextHelpUserControlLoadCode(sb);
                }
            }
        }

        // Emits code that builds a controls-list item and appends it to the web form's
        // contextual-help list. If the form's item variable were named Item, the first line would
        // read &Item = new K2BControlsList.ControlsListItem(). Later lines set AttachedControl to
        // this node's variable control, set the position, set the Html, and finally call Add on
        // the list variable.
        private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
        {
            WebFormNode sdtvariablenode_webformnode;
            string sdtvariablenode_controlslistitemvariable;
            sdtvariablenode_webformnode = Instance.WebForm as WebFormNode;
            sdtvariablenode_controlslistitemvariable = sdtvariablenode_webformnode.GetVariable("ContextualHelpControlsListItem");
            AddLineWithSemiColonToEnd(sb, String.Concat(String.Concat("&", sdtvariablenode_controlslistitemvariable), " = new K2BControlsList.ControlsListItem()"));
            AddLineWithSemiColonToEnd(sb, String.Concat(String.Concat(String.Concat(String.Concat(String.Concat("&", sdtvariablenode_controlslistitemvariable), ".AttachedControl = "), this.GetControl("Variable")), ".InternalName")));
            // The "up" position is set only for dynamic controls and edit controls.
            if (IsDynamicControlInfo || IsControlInfo(LanviRaControlType_Enum.eEdit))
                AddLineWithSemiColonToEnd(sb, String.Concat(String.Concat("&", sdtvariablenode_controlslistitemvariable), ".Position = \"up\""));
            AddLineWithSemiColonToEnd(sb, String.Concat(String.Concat(String.Concat("&", sdtvariablenode_controlslistitemvariable), ".Html = "), ContextualHelpValue));
            AddLineWithSemiColonToEnd(sb, String.Concat(String.Concat(String.Concat(String.Concat(String.Concat("&", sdtvariablenode_webformnode.GetVariable("ContextualHelpControlsList")), ".Add(&"), sdtvariablenode_controlslistitemvariable), ")")));
        }

        // True for dynamic combo boxes and dynamic list boxes. A suggest control counts only when
        // its input type is Descriptions.
        internal Boolean IsDynamicControlInfo
        {
            get 
            {
                ControlInfoNode sdtvariablenode_controlinfonode;
                SDTItem sdtvariablenode_sdtitem;
                if (IsControlInfo(LanviRaControlType_Enum.eDynamicComboBox))
                    return true;
                if (IsControlInfo(LanviRaControlType_Enum.eDynamicListBox))
                    return true;
                if (IsControlInfo(LanviRaControlType_Enum.eSuggest))
                {
                    sdtvariablenode_controlinfonode = this.GetChildByType<ControlInfoNode>();
                    // A ControlInfoNode child decides the input type. Without one, the InputType
                    // property of the SDT item's domain is compared instead.
                    if (sdtvariablenode_controlinfonode != null)
                        return (sdtvariablenode_controlinfonode.InputType == ATT.InputType_Enum.Descriptions);
                    sdtvariablenode_sdtitem = GetSDTFromReference(SDT).GetItem(FieldSpecifier);
                    return (((PropertiesObject)KBObject.Get(Instance.Model, sdtvariablenode_sdtitem.DomainRef.DomainRef)).GetPropertyValue<int>("InputType") == (int)ATT.InputType_Enum.Descriptions);
                }
                
                return false;
            }
        }

        // Compares the node's effective control type with controlType. A ControlInfoNode child
        // takes precedence through its WrapControlType. Otherwise the check falls back to the
        // ControlType property of the Domain or Attribute that the SDT item's DomainRef points to.
        internal Boolean IsControlInfo(LanviRaControlType_Enum controlType)
        {
            ControlInfoNode sdtvariablenode_controlinfonode;
            SDTItem sdtvariablenode_sdtitem;
            KBObject sdtvariablenode_attributeobject;

            if ((sdtvariablenode_controlinfonode = this.GetChildByType<ControlInfoNode>()) != null)
                return (sdtvariablenode_controlinfonode.WrapControlType == controlType);
            else
            {
                sdtvariablenode_sdtitem = GetSDTFromReference(SDT).GetItem(FieldSpecifier);
                // An item without a domain reference, or with one resolving to another object
                // type, yields false.
                if (sdtvariablenode_sdtitem.DomainRef != null)
                {
                    sdtvariablenode_attributeobject = KBObject.Get(Instance.Model, sdtvariablenode_sdtitem.DomainRef.DomainRef);
                    if (sdtvariablenode_attributeobject is Domain)
                    {
                        return ((sdtvariablenode_attributeobject as Domain).GetPropertyValue<int>("ControlType") == (int)controlType);
                    }
                    else if (sdtvariablenode_attributeobject is Jalnora.Genexus.Common.Objects.Attribute)
                    {
                        return ((sdtvariablenode_attributeobject as Jalnora.Genexus.Common.Objects.Attribute).GetPropertyValue<int>("ControlType") == (int)controlType);
                    }
                }
            }

            return false;
        }

    }
}
