/*
 * Resolves which SDT variable and SDT level a designer node is bound to by walking up its ancestor
 * nodes, and writes generated event-code lines into a caller-supplied StringBuilder. The
 * visibility and contextual-help output changes with the web form generator version read from the
 * owning web panel (V18 or V18upgrade). Contextual help for nodes under grid columns or free style
 * sections goes through the load-event entry point. The other nodes get it from
 * AppendInitializationCode. The control-type checks first use a ControlInfoNode child and
 * otherwise read properties of the domain behind the bound SDT field.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CodeConverters;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Naming;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Tables;
using Jalnora.SELDAZO.Common;
using System;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Design;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Zen.Properties;
using LanviRa.Resources.Properties;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Artech.Architecture.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.PublicVisibility, "SDTVar_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.PublicVisibility, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.PublicVisibility, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.PublicVisibility, "Table_Container_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.PublicVisibility, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.PublicVisibility, "{InternalName}_var_RightText", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.PublicVisibility, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.PublicVisibility, "{InternalName}_var_ContextHelpImage", true)]

    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.PublicVisibility, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.PublicVisibility, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.PublicVisibility, "SelectionSummary_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.PublicVisibility, "GridKey_{InternalName}", true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false,
        InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses
    {
        // Climbs parents recursively until a node can name the SDT variable. A grid without its
        // own variable, or an attributes node that has an SDTLevel, defers to its parent. A layout
        // content node answers only when it has an SDT. Any other node, or a null parent, gives an
        // empty string.
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            if (baseDesignerNode is BaseGridNode)
            {
                BaseGridNode baseGridNode = baseDesignerNode as BaseGridNode;
                if (baseGridNode.HasSDTVariable)
                    return baseGridNode.SDTVariable;
                return GetVariableSDT(baseGridNode.Parent);
            }
            if (baseDesignerNode is AttributesNode)
            {
                AttributesNode attributesNode = baseDesignerNode as AttributesNode;
                if (string.IsNullOrEmpty(attributesNode.SDTLevel))
                    return attributesNode.SDTVariable;
                return GetVariableSDT(baseDesignerNode.Parent);
            }
            if (baseDesignerNode is LayoutContentNode)
            {
                LayoutContentNode layoutContentNode = baseDesignerNode as LayoutContentNode;
                if (layoutContentNode.SDT != null)
                    return layoutContentNode.SDTVariable;
            }
            return string.Empty;
        }

        // Returns the SDT reference and, through levelSDT, the level within it. A node directly
        // under grid columns takes both from the grid that is its grandparent. An attributes
        // parent with its own SDT answers itself. An attributes parent without one looks through a
        // free style section or a layout content node to the grid above it. When no ancestor
        // matches, the result is null with an empty level.
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            if (node.Parent != null)
            {
                if (node.Parent is GridColumnsNode)
                {
                    BaseGridNode gridNode = node.Parent.Parent as BaseGridNode;
                    levelSDT = gridNode.SDTLevel;
                    return gridNode.SDT;
                }
                else if (node.Parent is AttributesNode)
                {
                    AttributesNode attributesNode = (AttributesNode)node.Parent;
                    if (attributesNode.SDT != null)
                    {
                        levelSDT = attributesNode.SDTLevel;
                        return attributesNode.SDT;
                    }
                    else if (node.Parent.Parent is FreeStyleSectionNode)
                    {
                        BaseGridNode gridNode = node.Parent.Parent.Parent as BaseGridNode;
                        levelSDT = gridNode.SDTLevel;
                        return gridNode.SDT;
                    }
                    else if (node.Parent.Parent is LayoutContentNode)
                    {
                        LayoutContentNode layoutContentNode = node.Parent.Parent as LayoutContentNode;
                        if (layoutContentNode.SDT == null)
                        {
                            BaseGridNode gridNode = node.Parent.Parent.Parent as BaseGridNode;
                            levelSDT = gridNode.SDTLevel;
                            return gridNode.SDT;
                        }
                        else
                        {
                            // The layout content node's own SDT is used at its root, so no level
                            // is reported.
                            levelSDT = string.Empty;
                            return layoutContentNode.SDT;
                        }
                    }
                    else
                    {
                        return GetParentSDTAndLevel(node.Parent, out levelSDT);
                    }
                }
                else
                    return GetParentSDTAndLevel(node.Parent, out levelSDT);
            }
            levelSDT = string.Empty;
            return null;
        }

        // Only contextual help takes part in the load event, and only for the V18upgrade generator
        // (see the next method).
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            AppendContextualHelpLoadEventInitializationCode(sb);
        }

        private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
        {
            if (!string.IsNullOrEmpty(ContextualHelpValue) && KbWebFormService.GetWebFormGeneratorVersion(((WebPanelNode)KBObject).WebForm) == WebFormGenerators_Enum.V18upgrade)
            {
                AppendContextHelpUserControlLoadCode(sb);
            }
        }

        // Visibility lines are written before contextual-help lines.
        // AppendContextualHelpInitializationCode returns early for hidden nodes, so a hidden node
        // never gets help code.
        internal void AppendInitializationCode(StringBuilder sb)
        {
            AppendVisibilityInitializationCode(sb);
            AppendContextualHelpInitializationCode(sb);
        }

        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            // Nodes directly under a GridColumnsNode are skipped here; only hidden nodes elsewhere
            // get a Visible = False line.
            if (!Visible && !(Parent is GridColumnsNode))
            {
                // With V18, a node nested deeper inside grid columns hides its own variable
                // control, and any other node hides its table container. Every other generator
                // version hides the variable control.
                if (KbWebFormService.GetWebFormGeneratorVersion(((WebPanelNode)KBObject).WebForm) == WebFormGenerators_Enum.V18)
                {
                    if (this.IsInsideParentType<GridColumnsNode>())
                    {
                        sb.AppendLine(ControlName(this, "Variable") + ".Visible = False");
                    }
                    else
                    {
                        sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
                    }
                }
                else
                {
                    sb.AppendLine(ControlName(this, "Variable") + ".Visible = False");
                }
            }
        }

        // True when IsInsideParentType reports either a GridColumnsNode or a FreeStyleSectionNode
        // above this node. Those nodes get their help-list item in
        // AppendLoadEventInitializationCode instead.
        private bool ContextHelpIsInitializedInLoadEvent()
        {
            return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
        }

        // ContextualHelpValue is pasted unquoted into the generated lines, so it must already be a
        // valid expression in the generated language.
        internal void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            if (string.IsNullOrEmpty(ContextualHelpValue) || !Visible)
                return;

            Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum webFormGenerator = KbWebFormService.GetWebFormGeneratorVersion(((WebPanelNode)KBObject).WebForm);

            if (webFormGenerator == WebFormGenerators_Enum.V18)
            {
                // In a V18 grid column the help cannot sit in a separate image. The column title
                // is replaced by HTML that floats the Description left and adds a help div, with
                // TitleFormat set to 3.
                if ((this.Parent is GridColumnsNode))
                {
                    sb.AppendLine(ControlName(this, "Variable") + ".TitleFormat = 3");
                    sb.AppendLine(ControlName(this, "Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + Description + "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
                }
                else
                {
                    sb.AppendLine(ControlName(this, "ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
                }
            }
            else
            {
                // Under V18upgrade, nodes handled by the load event are skipped here, so their
                // item is added only by that path.
                if (!ContextHelpIsInitializedInLoadEvent() && webFormGenerator == WebFormGenerators_Enum.V18upgrade)
                {
                    AppendContextHelpUserControlLoadCode(sb);
                }
            }
        }

        // Emits generated code that builds one list item and adds it to the web form's
        // contextual-help list. The item variable name comes from the web form, so every node
        // reuses the same variable. Each block therefore starts by assigning a new instance before
        // filling it in and adding it.
        private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
        {
            WebFormNode webFormNode = ((WebPanelNode)KBObject).WebForm as WebFormNode;
            string contextualHelpControlsListItemName = VariableName(webFormNode, "ContextualHelpControlsListItem");

            sb.AppendLine("&" + contextualHelpControlsListItemName + " = new SELDAZOControlsList.ControlsListItem()");
            sb.AppendLine("&" + contextualHelpControlsListItemName + ".AttachedControl = " + ControlName(this, "Variable") + ".InternalName");

            // Dynamic controls and combo boxes get the "up" position; other controls keep the
            // item's default position.
            if (IsDynamicControlInfo || IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.ComboBox))
                sb.AppendLine("&" + contextualHelpControlsListItemName + ".Position = \"up\"");

            sb.AppendLine("&" + contextualHelpControlsListItemName + ".Html = " + ContextualHelpValue);
            sb.AppendLine("&" + VariableName(webFormNode, "ContextualHelpControlsList") + ".Add(&" + contextualHelpControlsListItemName + ")");
        }

        // True for DynamicComboBox and DynamicListBox. An Edit control counts only when its input
        // type is Descriptions. That input type is read from the ControlInfoNode child when there
        // is one, and otherwise from the domain of the bound SDT field.
        internal bool IsDynamicControlInfo
        {
            get
            {
                if (IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.DynamicComboBox)
                    || IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.DynamicListBox))
                    return true;

                if (IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.Edit))
                {
                    ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();

                    if (controlInfoNode != null)
                        return controlInfoNode.InputType == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;

                    // The Edit check above was true without a ControlInfoNode child, so
                    // IsControlInfo reached its domain branch. There the SDT field's domain was
                    // non-null and its pattern instance was found.
                    SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).GetField(FieldSpecifier);

                    return ((PropertiesObject)KbService.GetPatternInstance(KBObject.KBModel, sdtItem.Domain.Guid)).GetPropertyValue<int>("InputType") == (int)Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
                }

                return false;
            }
        }

        // An explicit ControlInfoNode child takes precedence over the domain. Otherwise the
        // ControlType property of the SDT field's domain instance is compared as an int. A field
        // with no domain, an instance that cannot be found, or an object that is neither Attribute
        // nor Domain gives false.
        internal bool IsControlInfo(ControlInfoNode.LanviRaControlType_Enum controlType)
        {
            ControlInfoNode controlInfoNode;
            if ((controlInfoNode = GetChildByType<ControlInfoNode>()) != null)
            {
                return (ControlInfoNode.LanviRaControlType_Enum)controlInfoNode.ControlType == controlType;
            }
            SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).GetField(FieldSpecifier);
            if (sdtItem.Domain == null)
            {
                return false;
            }
            KBObject kbObject = KbService.GetPatternInstance(KBObject.KBModel, sdtItem.Domain.Guid);
            if (kbObject != null)
            {
                if (kbObject is Jalnora.Genexus.Common.Objects.Attribute)
                {
                    return ((kbObject as Jalnora.Genexus.Common.Objects.Attribute)).GetPropertyValue<int>("ControlType") == (int)controlType;
                }
                if (kbObject is Jalnora.Genexus.Common.Objects.Domain)
                {
                    return (kbObject as Jalnora.Genexus.Common.Objects.Domain).GetPropertyValue<int>("ControlType") == (int)controlType;
                }
            }
            return false;
        }
    }
}
