/*
 * Part of the designer node for a variable bound to a field of an SDT (structured data type). It
 * finds which SDT a node's data comes from by walking up the tree of designer nodes. It also
 * writes lines of generated code into a StringBuilder: statements that hide the variable, and
 * contextual help as a tooltip, a grid column title or an item in a controls list. The control
 * kind comes from a child ControlInfoNode when there is one. Otherwise it is read from the
 * attribute or domain that types the SDT item.
 */
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using System;
using System.Linq;
using System.Text;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects.GXWeb;
using Artech.Genexus.Common.Types;
using Artech.Architecture.Common.Services;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Declares the private variables and controls tied to this node; every name pattern contains
    // the {InternalName} placeholder.
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)] //RUN TIME SELECTION NODE
    [ControlDef("RequiredTextBlock", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("LeftText", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
    [ControlDef("Label", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode,
                                            INoSkip,
                                            IWebFormGenerator,
                                            IAbstractWebFormGenerator,
                                            INodeIsVisibleProperty,
                                            INodeGetDefaultValue,
                                            IVariablesGenerator,
                                            IGridSDTVariableNode,
                                            IGridItem,
                                            IGetAvailableConditionalColumnClasses
    {
        // Resolves recursively by node kind. Grids that do not hold this node, and attribute
        // groups with an ItemSDTLevel, pass the question to their parent. Any other node kind,
        // including a null parent above the root, yields an empty string, so the climb always
        // ends.
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            if (baseDesignerNode is BaseGridNode)
            {
                BaseGridNode gridNode = baseDesignerNode as BaseGridNode;                
                // Only the grid that actually contains this node supplies the SDT; otherwise the
                // search continues toward an outer grid.
                if (IsInGrid(gridNode))
                {
                    return GetGridSDT(gridNode);
                }   
                else  
                    return GetVariableSDT(baseDesignerNode.Parent);
            }
            else if (baseDesignerNode is AttributesNode)
            {
                AttributesNode attributesNode = baseDesignerNode as AttributesNode;
                // A group without an item level owns its SDT variable directly; a group with a
                // level defers to the enclosing node.
                if (String.IsNullOrEmpty(attributesNode.ItemSDTLevel))
                    return attributesNode.VariableSDT;
                return GetVariableSDT(baseDesignerNode.Parent);
            }
            else if (baseDesignerNode is LayoutContentNode)
            {
                LayoutContentNode layoutContentNode = baseDesignerNode as LayoutContentNode;
                // A layout content node with no item SDT reports no variable at all rather than
                // searching further up.
                if (layoutContentNode.ItemSDT == null)
                    return string.Empty;
                return layoutContentNode.VariableSDT;
            }
            else 
                return string.Empty;
        }

        // Returns the SDT reference that feeds the given node, with the level name in levelSDT,
        // checking the direct parent and then climbing one level per call. At the root it returns
        // null with an empty level. Grid-backed cases take the level from the grid's
        // GetBaseTypeUserControlName.
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            if (node.Parent == null)
            {
                levelSDT = string.Empty;
                return null;
            }
            // For a grid column, the grid itself is expected two levels above the node.
            if (node.Parent is GridColumnsNode)
            {                
                BaseGridNode gridNode = node.Parent.Parent as BaseGridNode;
                levelSDT = gridNode.GetBaseTypeUserControlName();
                return gridNode.SDT;
            }
            if (node.Parent is AttributesNode)
            {
                AttributesNode anode = node.Parent as AttributesNode; 
                // An explicit item SDT on the attribute group takes precedence over any grid
                // further up.
                if (anode.ItemSDT != null)
                {
                    levelSDT = anode.ItemSDTLevel;
                    return anode.ItemSDT;
                }

                // Attributes in a free style section: section is the grandparent, grid the
                // great-grandparent.
                if (node.Parent.Parent is FreeStyleSectionNode)
                {
                    BaseGridNode gridNode = node.Parent.Parent.Parent as BaseGridNode;
                    levelSDT = gridNode.GetBaseTypeUserControlName();
                    return gridNode.SDT;
                }

                if (node.Parent.Parent is LayoutContentNode)
                {
                    LayoutContentNode cnode = node.Parent.Parent as LayoutContentNode;
                    // An item SDT on the layout content gives an empty level; without one, the
                    // grid three levels up supplies both values.
                    if (cnode.ItemSDT != null)
                    {
                        levelSDT = string.Empty;
                        return cnode.ItemSDT;
                    }
                    BaseGridNode gridNode = node.Parent.Parent.Parent as BaseGridNode;
                    levelSDT = gridNode.GetBaseTypeUserControlName();
                    return gridNode.SDT;
                }
            }
            // An AttributesNode parent that matches none of the cases above also falls through to
            // this recursive step.
            return GetParentSDTAndLevel(node.Parent, out levelSDT);
        }
        #region CodeGeneration

        // Grid load-event hook; only contextual help needs load-event code here.
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            AppendContextualHelpLoadEventInitializationCode(sb);
        }

        private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
        {
            if (String.IsNullOrEmpty(ContextualHelpValue))
                return;
            // Only the legacy generator writes help as a controls-list item; other generators emit
            // nothing in the load event.
            if ((GetWebForm() as WebFormNode).ApplicationGeneratorForWebPanelObject == WebFormGenerators_Enum.LegacyGenerator)
            {
                AppendContextHelpUserControlLoadCode(sb);
            }
        }

        // Visibility statements are written before contextual help statements.
        internal void AppendInitializationCode(StringBuilder sb)
        {
            AppendVisibilityInitializationCode(sb);
            AppendContextualHelpInitializationCode(sb);
        }
        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            // Visible nodes and grid columns get no hide statement.
            if (Visible || Parent is GridColumnsNode)
                return;

            // Outside the abstract layout generator the variable control itself is hidden.
            if ((GetWebForm() as WebFormNode).ApplicationGeneratorForWebPanelObject != WebFormGenerators_Enum.AbstractLayoutGenerator)
            {
                sb.AppendLine(Variable + ".Visible = False");
                return;
            }

            // With the abstract layout generator, the variable is hidden when a container
            // visibility rule applies; otherwise its whole table container is hidden.
            if (HasContainerVisibilityRule())
                sb.AppendLine(Variable + ".Visible = False");
            else
                sb.AppendLine(GetTableContainerControlName() + ".Visible = False");                  
        }

        // Nodes inside grid columns or free style sections have their help emitted by the
        // load-event path instead.
        private bool ContextHelpIsInitializedInLoadEvent()
        {
            return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
        }
        internal void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            // Hidden nodes and nodes without help text produce no help code.
            if (String.IsNullOrEmpty(ContextualHelpValue) || !Visible)
                return;

            WebFormGenerators_Enum generator = (GetWebForm() as WebFormNode).ApplicationGeneratorForWebPanelObject;
            if (generator == WebFormGenerators_Enum.AbstractLayoutGenerator)
            { 
                // Outside a grid column the help becomes the tooltip of the help image. Inside one
                // it goes into the column title HTML, with the help expression passed through
                // LanviRaEncodeForHtmlAttribute.Udp so it can sit inside a title attribute.
                if (Parent is GridColumnsNode == false)
                {
                    sb.AppendLine(ContextHelpImage + ".TooltipText = " + ContextualHelpValue);
                } else {
                    sb.AppendLine(Variable + ".TitleFormat = 3");
                    sb.AppendLine(Variable + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + Description + "</div><div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
                }
            }
            else if (!ContextHelpIsInitializedInLoadEvent() && generator == WebFormGenerators_Enum.LegacyGenerator)
                AppendContextHelpUserControlLoadCode(sb);
        }


        // Emits four lines, or five when a Position line is needed. For example, with
        // ContextualHelpControlsListItem "Item" the first line is &Item = new
        // K2BControlsList.ControlsListItem(). The later lines attach the control's InternalName,
        // set Html and add &Item to the web form's controls list.
        private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
        {
            WebFormNode ownerWebForm = GetWebForm() as WebFormNode;

            string contextualHelpControlsListItem = ownerWebForm.ContextualHelpControlsListItem;

            sb.AppendLine("&" + contextualHelpControlsListItem + " = new K2BControlsList.ControlsListItem()");
            sb.AppendLine("&" + contextualHelpControlsListItem + ".AttachedControl = " + Variable + ".InternalName");

            // Dynamic controls and combo boxes get their help placed "up".
            if (IsDynamicControlInfo || IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.ComboBox))
            {
                sb.AppendLine("&" + contextualHelpControlsListItem + ".Position = \"up\"");
            }

            sb.AppendLine("&" + contextualHelpControlsListItem + ".Html = " + ContextualHelpValue);
            sb.AppendLine("&" + ownerWebForm.ContextualHelpControlsList + ".Add(&" + contextualHelpControlsListItem + ")");
        }

        // True for dynamic combo or list boxes. It is also true for an edit control whose input
        // type is Descriptions; any other control type gives false.
        internal bool IsDynamicControlInfo
        {
            get
            {
                if (IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.DynamicComboBox) 
                    || IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.DynamicListBox))
                    return true;
                if (!IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.Edit))
                    return false;
                // An explicit ControlInfoNode decides the input type; otherwise it is inferred
                // from the field's type.
                ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();
                if (controlInfoNode != null)
                {
                    return controlInfoNode.InputType == ATT.InputType_Enum.Descriptions;
                }
               //No Control info (Inferred)
                Jalnora.Genexus.Common.Parts.SDT.SDTItem item =(Jalnora.Genexus.Common.Parts.SDT.SDTItem)GetSDTFromReference(SDT).GetChildByType(FieldSpecifier);
                return ((PropertiesObject)Model.Get(item.GXType.ToGuid())).GetPropertyValue<int>("InputType") == (int)ATT.InputType_Enum.Descriptions;
            }
        }

        // Checks whether the node's control type equals controlType, preferring an explicit
        // ControlInfoNode child.
        internal bool IsControlInfo(ControlInfoNode.LanviRaControlType_Enum controlType)
        {
            ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();
            if (controlInfoNode != null)
            {
                return controlInfoNode.LanviRaControlType == controlType;
            }
            //No Control info -> Get control type from the FieldSpecifier.
            Jalnora.Genexus.Common.Parts.SDT.SDTItem item =(Jalnora.Genexus.Common.Parts.SDT.SDTItem) GetSDTFromReference(SDT).GetChildByType(FieldSpecifier);
            // Without a type reference, or when the referenced object is neither a domain nor an
            // attribute, the answer is false.
            if (item.GXType != null)
            {
                // The item's GXType is resolved through the model to the domain or attribute whose
                // ControlType property is compared as an integer.
                Jalnora.Architecture.Common.Objects.KBObject attributeOrDomain = (Jalnora.Architecture.Common.Objects.KBObject)Model.Get(item.GXType.ToGuid());
                if (attributeOrDomain is Jalnora.Genexus.Common.Objects.Domain)
                    return ((attributeOrDomain as Jalnora.Genexus.Common.Objects.Domain).GetPropertyValue<int>("ControlType") == (int)controlType);
                else if (attributeOrDomain is Jalnora.Genexus.Common.Objects.Attribute)
                    return ((attributeOrDomain as Jalnora.Genexus.Common.Objects.Attribute).GetPropertyValue<int>("ControlType") == (int)controlType);
            }
            return false;
        }
        #endregion
    }
}
