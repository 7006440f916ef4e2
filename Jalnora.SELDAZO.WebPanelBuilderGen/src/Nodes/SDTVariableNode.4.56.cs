/*
 * Works out which SDT an SDT-backed variable node belongs to and writes the generated
 * initialization code for that variable into StringBuilders. The class attributes declare the
 * controls and variables tied to the node, with name patterns built around the {InternalName}
 * placeholder. GetVariableSDT and GetParentSDTAndLevel find the SDT by recursively walking up the
 * Parent chain. The Append methods choose their output from the nearest WebFormNode ancestor's
 * generator mode (Horizontal or AnswerSoft) and from whether the node sits in a grid column or
 * free-style section. IsControlInfo and IsDynamicControlInfo read the control type from a child
 * ControlInfoNode when there is one, and otherwise from the SDT field's attribute or domain.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties.Default;
using LanviRa.Resources;
using Artech.Architecture.Common.Dynamic.EventExtractor;
using Artech.Genexus.Common.ObjectParts.SDTStructuredType;
using Artech.Genexus.Common.ObjectParts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Objects.ExternalObjects;
using KB = Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region SDTVariableControlDefs
    [ControlDef("ContextHelpImage", ControlType_Enum.Wijmo, ControlVisibilityType_Enum.NoVisible,"{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("LeftText", ControlType_Enum.Wijmo, ControlVisibilityType_Enum.NoVisible, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Wijmo, ControlVisibilityType_Enum.NoVisible, "{InternalName}_var_RightText", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Wijmo, ControlVisibilityType_Enum.NoVisible, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Wijmo, ControlVisibilityType_Enum.NoVisible, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Wijmo, ControlVisibilityType_Enum.NoVisible, "SDTVar_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Wijmo, ControlVisibilityType_Enum.NoVisible, "Table_Container_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Wijmo, ControlVisibilityType_Enum.NoVisible, "RunTimeSelector_TextBlock_{InternalName}", true)]
    #endregion
    #region SDTxvariablenos generados aparte
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.NoVisible, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.NoVisible, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.NoVisible, "S_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.NoVisible, "GridKey_{InternalName}", true)]
    #endregion
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator,IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        // Starts at the node passed in, not at its parent, and climbs only through AttributesNode
        // and BaseGridNode levels that have no SDT set. For example, an AttributesNode with a null
        // AttSDT under a BaseGridNode whose GridSDT is X returns X.ToString(). A LayoutContentNode
        // without an EntitySDT, or any other node type, stops the search and returns an empty
        // string.
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            if (baseDesignerNode is AttributesNode)
            {
                AttributesNode attributesNode = baseDesignerNode as AttributesNode;
                if (attributesNode.AttSDT != null)
                    return attributesNode.AttSDT.ToString();
                else
                    return GetVariableSDT(attributesNode.Parent);
            }
            if (baseDesignerNode is BaseGridNode)
            {
                BaseGridNode baseGridNode = baseDesignerNode as BaseGridNode;
                if (baseGridNode.GridSDT != null)
                    return baseGridNode.GridSDT.ToString();
                else
                    return GetVariableSDT(baseGridNode.Parent);
            }
            if (baseDesignerNode is LayoutContentNode)
            {
                LayoutContentNode freeStyleSectionNode = baseDesignerNode as LayoutContentNode;
                if (freeStyleSectionNode.EntitySDT != null)
                    return freeStyleSectionNode.EntitySDT.ToString();
            }
            return string.Empty;
        }


        // Starts from node.Parent and returns the SDT reference, with its string form in levelSDT.
        // A node with no parent gives null and an empty level.
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            if (node.Parent == null)
            {
                levelSDT = string.Empty;
                return null;
            }
            // A grid column's grandparent is taken to be the BaseGridNode, and its GridSDT
            // supplies both the reference and the level.
            if (node.Parent is GridColumnsNode)
            {
                BaseGridNode gridNode = node.Parent.Parent as BaseGridNode;
                levelSDT = gridNode.GridSDT.ToString();
                return gridNode.GridSDT;
            }
            else if (node.Parent is AttributesNode)
            {
                AttributesNode attributesNode = node.Parent as AttributesNode;
                if (attributesNode.AttSDT != null)
                {
                    levelSDT = attributesNode.AttSDT.ToString();
                    return attributesNode.AttSDT;
                }
                // Under a free-style section the grid sits three levels above the node, so its
                // GridSDT is used when the attributes group has none of its own.
                if (node.Parent.Parent is FreeStyleSectionNode)
                {
                    BaseGridNode gridNode = node.Parent.Parent.Parent as BaseGridNode;
                    levelSDT = gridNode.GridSDT.ToString();
                    return gridNode.GridSDT;
                }
                if (node.Parent.Parent is LayoutContentNode)
                {
                    LayoutContentNode layoutContentNode = node.Parent.Parent as LayoutContentNode;
                    if (layoutContentNode.EntitySDT != null)
                    {
                        // The layout's entity SDT is returned with an empty level, unlike every
                        // other match, which returns the reference's string as its level.
                        levelSDT = string.Empty;
                        return layoutContentNode.EntitySDT;
                    }
                    // A layout without an entity SDT falls back to the BaseGridNode above it.
                    BaseGridNode gridNode1 = node.Parent.Parent.Parent as BaseGridNode;
                    levelSDT = gridNode1.GridSDT.ToString();
                    return gridNode1.GridSDT;
                }
            }
            // No match at this level, so the recursive call on the parent fills levelSDT.
            return GetParentSDTAndLevel(node.Parent, out levelSDT);
        }

        #region INodeVariablesRelatedCode Members

        // Load-event code for this node consists only of the contextual-help list item; the grid
        // arguments are not read here.
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            AppendContextualHelpLoadEventInitializationCode(sb);
        }

        private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
        {
            if (!string.IsNullOrEmpty(ContextualHelpValue) && (this.FirstAncestorByType<WebFormNode>()).WebFormGenerator == WebFormGenerators_Enum.AnswerSoft)
                AppendContextHelpUserControlLoadCode(sb);
 
        }

        // Visibility lines are written before the contextual-help lines, so they come first in the
        // generated code.
        internal void AppendInitializationCode(StringBuilder sb)
        {
            AppendVisibilityInitializationCode(sb);
            AppendContextualHelpInitializationCode(sb);
        }

        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            // Hidden variables that are direct grid-column children get no Visible line here. In
            // Horizontal mode outside a free-style section, the table container is hidden instead
            // of the variable control.
            if (this.Visible == false && (Parent is GridColumnsNode) == false)
            {
                if ((this.FirstAncestorByType<WebFormNode>() as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Horizontal)
                    sb.AppendLine(string.Concat(GetVariableControlName(), ".Visible = False"));
                else if (this.IsInsideParentType<FreeStyleSectionNode>())
                    sb.AppendLine(string.Concat(GetVariableControlName(), ".Visible = False"));
                else
                    sb.AppendLine(string.Concat(GetTableContainerControlName(), ".Visible = False"));
            }
        }

        private bool ContextHelpIsInitializedInLoadEvent()
        {
            // True when a grid column or free-style section is an ancestor; such nodes are left to
            // the load-event path for AnswerSoft help.
            return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
        }

        internal void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            // Empty help text or a hidden variable produces no help code at all.
            if (string.IsNullOrEmpty(ContextualHelpValue) || Visible == false)
                return;
            WebFormGenerators_Enum webFormGenerator = (this.FirstAncestorByType<WebFormNode>()).WebFormGenerator;
            if (webFormGenerator == WebFormGenerators_Enum.Horizontal)
            {
                if (this.Parent is GridColumnsNode)
                {
                    // TitleFormat is written before Title. The title holds the Description floated
                    // left, followed by a help element whose title attribute is the help
                    // expression passed through the encode call.
                    sb.AppendLine(string.Concat(GetVariableControlName(), ".TitleFormat = 3"));
                    sb.AppendLine(string.Concat(GetVariableControlName(), ".Title = '<div class=\"LanviRaSection_FloatLeft\">", Description, "</div><div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(", ContextualHelpValue, ") + '\"/>'"));
                }
                else
                {
                    // Outside grid columns the help goes into the ContextHelpImage control's
                    // tooltip. ContextualHelpValue is concatenated as an expression, not as a
                    // quoted literal.
                    sb.AppendLine(string.Concat(GetControlName("ContextHelpImage"), ".TooltipText = ", this.ContextualHelpValue));
                }
            }
            else if (!ContextHelpIsInitializedInLoadEvent() && webFormGenerator == WebFormGenerators_Enum.AnswerSoft)
            {
                AppendContextHelpUserControlLoadCode(sb);
            }

        }

        // Creates a list-item variable named by the WebFormNode, attaches it to this variable's
        // control through InternalName, sets its Html, and then adds it to the form's help list.
        // The item is filled in before the Add line.
        private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
        {
            WebFormNode webFormNode = this.FirstAncestorByType<WebFormNode>();
            string controlsListItem = webFormNode.ContextualHelpControlsListItem;
            sb.AppendLine(string.Concat("&", controlsListItem, " = new K2BControlsList.ControlsListItem()"));
            sb.AppendLine(string.Concat("&", controlsListItem, ".AttachedControl = ", GetVariableControlName(), ".InternalName"));
            // Dynamic controls and combo boxes get the help positioned "up".
            if (this.IsDynamicControlInfo || IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.ComboBox))
            {
                sb.AppendLine(string.Concat("&", controlsListItem, ".Position = \"up\""));
            }
            sb.AppendLine(string.Concat("&", controlsListItem, ".Html = ", this.ContextualHelpValue));
            sb.AppendLine(string.Concat("&", webFormNode.ContextualHelpControlsList, ".Add(&", controlsListItem, ")"));
        }

        // Dynamic combo and list boxes count as dynamic. An Edit control counts only when its
        // input type is Descriptions: taken from the ControlInfoNode when present, otherwise from
        // the field's InputType property being 1.
        internal bool IsDynamicControlInfo
        {
            get
            {
                if (IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.DynamicComboBox) || IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.DynamicListBox))
                {
                    return true;
                }
                if (IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.Edit))
                {
                    ControlInfoNode controlInfo = base.GetChildByType<ControlInfoNode>();
                    if (controlInfo != null)
                    {
                        return controlInfo.InputType == Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
                    }
                    else
                    {
                        // With no ControlInfoNode, the SDT field named by FieldSpecifier supplies
                        // the property, and its Dom is cast straight to KBObject.
                        SDTItem sdtField = GetSDTFromReference(this.SDT).GetField(this.FieldSpecifier);
                        return ((sdtField.Dom) as KBObject).GetPropertyValue<int>("InputType") == 1;
                    }
                }
                return false;
            }

        }

        // A child ControlInfoNode takes precedence. Otherwise the field's Dom is used when it is
        // an Attribute or Domain, and its integer ControlType is compared with the enum's integer
        // value. For example, an attribute with ControlType equal to (int)ComboBox matches
        // ComboBox.
        internal bool IsControlInfo(ControlInfoNode.LanviRaControlType_Enum controlType)
        {
            SDTItem sdtField = null;
            var controlInfo = this.GetChildByType<ControlInfoNode>();
            KBObject kbObject;
            if (controlInfo != null)
            {
                return controlInfo.ControlType == controlType;
            }
            else
            {
                sdtField = GetSDTFromReference(this.SDT).GetField(this.FieldSpecifier);
                if (sdtField.Dom != null)
                {
                    kbObject = (KBObject)(sdtField.Dom);

                    if (kbObject is Jalnora.Genexus.Common.Objects.Attribute)
                        return (kbObject as Jalnora.Genexus.Common.Objects.Attribute).GetPropertyValue<int>("ControlType") == (int)controlType;
                    if (kbObject is Jalnora.Genexus.Common.Objects.Domain)
                        return (kbObject as Jalnora.Genexus.Common.Objects.Domain).GetPropertyValue<int>("ControlType") == (int)controlType;
                }
            }
            // A null Dom, or a Dom that is neither Attribute nor Domain, never matches.
            return false;
        }
        #endregion
    }
}
