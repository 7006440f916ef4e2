/*
 * Defines the designer node for a variable bound to a field of a structured data type (SDT) and
 * emits generated source lines for it into a StringBuilder. The node finds which SDT and level it
 * belongs to by walking up its parent nodes. Its output depends on the generator kind returned by
 * the enclosing WebFormNode's ExportContextualHelpUsingContextHelpControl: TransactionBC sets
 * control properties directly, while WebComponents builds a controls-list item. The control type
 * comes from a ControlInfoNode child when one exists, otherwise from the KB attribute or domain
 * behind the SDT item. Contextual help for nodes inside grid columns or free-style sections is
 * emitted only through the load-event path.
 */
using System;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ControlDef and VariableDef attributes declare the generated controls and private
    // variables, each named from a pattern holding "{InternalName}". The methods below read these
    // names back through GetGlobalPropertyValue with the same keys, such as "Variable" and
    // "ContextHelpImage".
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons),
    InternalNameVisible = false,
    InternalNameDescription = "Name",
    CaptionProperties = "SDT:Field")]
    [ControlDef("TableContainer", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.NonVisual, "Table_Container_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.NonVisual, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.NonVisual, "SDTVar_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.NonVisual, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.NonVisual, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.NonVisual, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.NonVisual, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.NonVisual, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.NonVisual, "{InternalName}_var_RightText", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.PrivateField, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.PrivateField, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.PrivateField, "S_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.PrivateField, "GridKey_{InternalName}", true)]
    public class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        // Returns the KBSDT name of the nearest ancestor that supplies an SDT, or an empty string.
        // A LayoutContentNode ends the search whether or not it has an SDT, and any unhandled node
        // type also returns empty. For example, an AttributesNode with LevelSDT "Items" under a
        // grid whose HasSDT is true returns the grid's KBSDT.
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            if (baseDesignerNode is LayoutContentNode)
            {
                LayoutContentNode layoutContentNode = baseDesignerNode as LayoutContentNode;
                if (layoutContentNode.SDT != null)
                {
                    return layoutContentNode.KBSDT;
                }
                return string.Empty;
            }
            if (baseDesignerNode is BaseGridNode)
            {
                BaseGridNode baseGridNode = baseDesignerNode as BaseGridNode;
                if (baseGridNode.HasSDT)
                {
                    return baseGridNode.KBSDT;
                }
                return GetVariableSDT(baseGridNode.Parent);
            }
            if (baseDesignerNode is AttributesNode)
            {
                AttributesNode attributesNode = baseDesignerNode as AttributesNode;
                // An AttributesNode answers for itself only when it has no level. Otherwise the
                // search moves to its parent.
                if (string.IsNullOrEmpty(attributesNode.LevelSDT))
                {
                    return attributesNode.KBSDT;
                }
                return GetVariableSDT(baseDesignerNode.Parent);
            }
            return string.Empty;
        }

        // Walks upward from the node and returns the SDT reference together with its level in
        // levelSDT. A root node yields null and an empty level. Each branch resolves a known
        // parent shape, and any other shape recurses one level higher.
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            if (node.Parent == null)
            {
                levelSDT = string.Empty;
                return null;
            }
            if (node.Parent is GridColumnsNode)
            {
                // A GridColumnsNode is expected to sit directly under a BaseGridNode, whose SDT
                // and level apply to every column.
                BaseGridNode baseGridNode2 = node.Parent.Parent as BaseGridNode;
                levelSDT = baseGridNode2.LevelSDT;
                return baseGridNode2.SDT;
            }
            if (node.Parent is AttributesNode)
            {
                AttributesNode attributesNode = node.Parent as AttributesNode;
                if (attributesNode.SDT != null)
                {
                    levelSDT = attributesNode.LevelSDT;
                    return attributesNode.SDT;
                }
                // The attributes node has no SDT of its own here, so the SDT comes from the grid
                // that owns the free-style section.
                if (node.Parent.Parent is FreeStyleSectionNode)
                {
                    BaseGridNode baseGridNode = node.Parent.Parent.Parent as BaseGridNode;
                    levelSDT = baseGridNode.LevelSDT;
                    return baseGridNode.SDT;
                }
                if (node.Parent.Parent is LayoutContentNode)
                {
                    LayoutContentNode layoutContentNode = node.Parent.Parent as LayoutContentNode;
                    // A layout content node with its own SDT works at the top level, which is why
                    // the level is empty. Without an SDT, it falls back to the grid above it.
                    if (layoutContentNode.SDT != null)
                    {
                        levelSDT = string.Empty;
                        return layoutContentNode.SDT;
                    }
                    BaseGridNode baseGridNode4 = node.Parent.Parent.Parent as BaseGridNode;
                    levelSDT = baseGridNode4.LevelSDT;
                    return baseGridNode4.SDT;
                }
                return GetParentSDTAndLevel(node.Parent, out levelSDT);
            }
            return GetParentSDTAndLevel(node.Parent, out levelSDT);
        }

        // In the load event only contextual help is emitted; grid_type and gridNode are not
        // consulted.
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            AppendContextualHelpLoadEventInitializationCode(sb);
        }

        private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
        {
            // Emits whenever help text is set and the generator is WebComponents. Unlike
            // AppendContextualHelpInitializationCode, it does not check
            // ContextHelpIsInitializedInLoadEvent.
            if (!string.IsNullOrEmpty(ContextualHelpValue) && (Native.GetWebFormGenerator(this) as WebFormNode).ExportContextualHelpUsingContextHelpControl() == WebFormGenerators_Enum.WebComponents)
            {
                AppendContextHelpUserControlLoadCode(sb);
            }
        }

        // Visibility code is emitted before the help code.
        internal void AppendInitializationCode(StringBuilder sb)
        {
            AppendVisibilityInitializationCode(sb);
            AppendContextualHelpInitializationCode(sb);
        }

        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            // Visible nodes need no hiding code. Nodes in a grid column are also skipped.
            if (Visible || GetParentNode() is GridColumnsNode)
            {
                return;
            }
            // For TransactionBC outside a grid, the whole table container is hidden so the label
            // and surrounding controls disappear too. In every other case only the variable
            // control is hidden.
            if ((Native.GetWebFormGenerator(this) as WebFormNode).ExportContextualHelpUsingContextHelpControl() != WebFormGenerators_Enum.TransactionBC || IsInsideGrid)
            {
                SourceBuilderUtils.AppendLine(sb, GetGlobalPropertyValue<string>("Variable") + ".Visible = False");
            }
            else
            {
                SourceBuilderUtils.AppendLine(sb, GetTableContainerControlName() + ".Visible = False");
            }
        }

        // Nodes under a grid column or free-style section receive their WebComponents help from
        // the load-event path instead of here.
        private bool ContextHelpIsInitializedInLoadEvent()
        {
            return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
        }

        internal void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            // Produces nothing when the node is hidden or has no help text.
            if (!string.IsNullOrEmpty(ContextualHelpValue) && Visible)
            {
                WebFormGenerators_Enum webFormGenerator = (Native.GetWebFormGenerator(this) as WebFormNode).ExportContextualHelpUsingContextHelpControl();
                if (webFormGenerator == WebFormGenerators_Enum.TransactionBC)
                {
                    // This checks only the direct parent, while
                    // ContextHelpIsInitializedInLoadEvent looks for enclosing types.
                    if (GetParentNode() is GridColumnsNode)
                    {
                        SourceBuilderUtils.AppendLine(sb, GetGlobalPropertyValue<string>("Variable") + ".TitleFormat = 3");
                        // Inside a grid column the help goes into the column title as raw HTML,
                        // with TitleFormat set to 3 on the line above. The help text is passed
                        // through LanviRaEncodeForHtmlAttribute at run time because it lands
                        // inside a title attribute.
                        SourceBuilderUtils.AppendLine(sb, GetGlobalPropertyValue<string>("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + Description + "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
                    }
                    else
                    {
                        // ContextualHelpValue is inserted as expression text without quotes, so it
                        // must already be a valid expression in the generated code.
                        SourceBuilderUtils.AppendLine(sb, GetGlobalPropertyValue<string>("ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
                    }
                }
                else if (!ContextHelpIsInitializedInLoadEvent() && webFormGenerator == WebFormGenerators_Enum.WebComponents)
                {
                    AppendContextHelpUserControlLoadCode(sb);
                }
            }
        }

        // Writes code that creates a ControlsListItem, attaches it to the variable control when
        // needed, sets its Html and an "up" position, and adds it to the form's list. Both the
        // item and the list names come from the WebFormNode, so every node reuses one item
        // variable and reassigns it with new before each Add.
        private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
        {
            WebFormNode webFormNode = Native.GetWebFormGenerator(this) as WebFormNode;
            string name = webFormNode.GetGlobalPropertyValue<string>("ContextualHelpControlsListItem");
            SourceBuilderUtils.AppendLine(sb, "&" + name + " = new SELDAZOControlsList.ControlsListItem()");
            // Only dynamic controls and check boxes get an AttachedControl. Any other control type
            // adds an item without one.
            if (IsDynamicControlInfo)
            {
                SourceBuilderUtils.AppendLine(sb, "&" + name + ".AttachedControl = " + GetGlobalPropertyValue<string>("Variable") + ".InternalName");
            }
            else if (IsControlInfo(LanviRaControlType_Enum.CheckBox))
            {
                SourceBuilderUtils.AppendLine(sb, "&" + name + ".AttachedControl = " + GetGlobalPropertyValue<string>("Variable") + ".InternalName");
            }
            SourceBuilderUtils.AppendLine(sb, "&" + name + ".Html = " + ContextualHelpValue);
            SourceBuilderUtils.AppendLine(sb, "&" + name + ".Position = \"up\"");
            SourceBuilderUtils.AppendLine(sb, "&" + webFormNode.GetGlobalPropertyValue<string>("ContextualHelpControlsList") + ".Add(&" + name + ")");
        }

        // True for TextBlock and RadioTextBlock. For FileUpload it is true only when the input
        // type means descriptions. Every other control type gives false.
        internal bool IsDynamicControlInfo
        {
            get
            {
                if (IsControlInfo(LanviRaControlType_Enum.TextBlock))
                {
                    return true;
                }
                if (IsControlInfo(LanviRaControlType_Enum.RadioTextBlock))
                {
                    return true;
                }
                if (!IsControlInfo(LanviRaControlType_Enum.FileUpload))
                {
                    return false;
                }
                // A ControlInfoNode child overrides the KB definition. Without one, the KB
                // object's "InputType" property is compared with 1.
                ControlInfoNode childByType = base.GetChildByType<ControlInfoNode>();
                if (childByType == null)
                {
                    // The SDT item is found by FieldSpecifier in this node's SDT, and the item's
                    // attribute key gives the KB object.
                    SDTItem sDTItem = GetSDTFromReference(this.SDT).GetItemByFullyQualifiedName(FieldSpecifier) as SDTItem;
                    KBObject kBObject = KB.CurrentKBContext.GetKBObject(sDTItem.Attribute.Key);
                    return kBObject.GetPropertyValue<int>("InputType") == 1;
                }
                return childByType.InputType == ATT.InputType_Enum.Descriptions;
            }
        }

        // Compares the control type from a ControlInfoNode child when present. Otherwise it
        // compares the integer "ControlType" property of the KB attribute or domain with the enum
        // value.
        internal bool IsControlInfo(LanviRaControlType_Enum controlType)
        {
            ControlInfoNode childByType = base.GetChildByType<ControlInfoNode>();
            if (childByType != null)
            {
                return childByType.BasicControlType == controlType;
            }
            SDTItem sDTItem = GetSDTFromReference(this.SDT).GetItemByFullyQualifiedName(FieldSpecifier) as SDTItem;
            if (sDTItem.Attribute != null)
            {
                KBObject obj = KB.CurrentKBContext.GetKBObject(sDTItem.Attribute.Key);
                if (obj is Jalnora.Genexus.Common.Objects.Attribute)
                {
                    return (obj as Jalnora.Genexus.Common.Objects.Attribute).GetPropertyValue<int>("ControlType") == (int)controlType;
                }
                if (obj is Domain)
                {
                    return (obj as Domain).GetPropertyValue<int>("ControlType") == (int)controlType;
                }
            }
            // Returns false when the SDT item has no attribute, or when the KB object is neither
            // an attribute nor a domain.
            return false;
        }
    }
}
