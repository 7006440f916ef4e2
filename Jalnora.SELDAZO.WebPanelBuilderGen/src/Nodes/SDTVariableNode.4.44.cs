/*
 * Works out which structured data type (SDT) a variable node's field belongs to by climbing the
 * designer tree, and writes generated source lines for the node's visibility and contextual help
 * into a StringBuilder. AppendInitializationCode emits visibility first, then contextual help,
 * while AppendLoadEventInitializationCode covers the web-component help emitted in the load event.
 * Contextual help is either set straight on controls (web panel) or added as an item to a list
 * owned by the enclosing WebFormNode (web component). Nodes inside grid columns or free style
 * sections are left out of the inline path. IsControlInfo and IsDynamicControlInfo choose the
 * control kind from a child ControlInfoNode, or else from the attribute or domain the SDT item is
 * based on.
 */
using System;
using System.Text;
using System.Drawing.Design;
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Utils;

using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Nodes
    #region SDTVariableNode
    // Each ControlDef and VariableDef gives a name template in which {InternalName} is replaced by
    // the node's internal name, so a node named Customer maps to templates such as SDTVar_Customer
    // for the variable and Table_Container_Customer for its container.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("ContextHelpImage", ControlType_Enum.AbstractControl, ControlVisibilityType_Enum.Always | ControlVisibilityType_Enum.Completed, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("TableContainer", ControlType_Enum.AbstractControl, ControlVisibilityType_Enum.Always | ControlVisibilityType_Enum.Completed, "Table_Container_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.AbstractControl, ControlVisibilityType_Enum.Always | ControlVisibilityType_Enum.Completed, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.AbstractControl, ControlVisibilityType_Enum.Always | ControlVisibilityType_Enum.Completed, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.AbstractControl, ControlVisibilityType_Enum.Always | ControlVisibilityType_Enum.Completed, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.AbstractControl, ControlVisibilityType_Enum.Always | ControlVisibilityType_Enum.Completed, "{InternalName}_var_RightText", true)]
    [ControlDef("Label", ControlType_Enum.AbstractControl, ControlVisibilityType_Enum.Always | ControlVisibilityType_Enum.Completed, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.AbstractControl, ControlVisibilityType_Enum.Always | ControlVisibilityType_Enum.Completed, "{InternalName}_var_LeftText", true)]
    [ControlDef("Variable", ControlType_Enum.AbstractControl, ControlVisibilityType_Enum.Always | ControlVisibilityType_Enum.Completed, "SDTVar_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Included | VariableVisibilityType_Enum.DynamicAppearanceVariablesOnly, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Included | VariableVisibilityType_Enum.DynamicAppearanceVariablesOnly, "S_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Included | VariableVisibilityType_Enum.DynamicAppearanceVariablesOnly, "GridKey_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Included | VariableVisibilityType_Enum.DynamicAppearanceVariablesOnly, "SelectionSummary_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses

    {
        // Starts the search at the parent, because the node itself never declares an SDT; a node
        // without a parent cannot belong to any SDT and raises a designer exception naming its
        // field.
        public string GetVariableSDT()
        {
            BaseDesignerNode baseDesignerNode = (BaseDesignerNode)this.Parent;

            if (baseDesignerNode == null)
            {
                throw new WebPanelDesignerException(Strings.VariableShouldHaveAParent((string)this.Field));
            }

            return GetVariableSDT(baseDesignerNode);
        }

        // When the climb reaches a null parent or a node of any other kind, none of the type
        // patterns match and the result is an empty string.
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            // The search walks up the tree until it hits a node that declares its own SDT. A grid
            // that is not SDT-based, or an attributes node with no SDT reference, hands the question to
            // its parent.
            if (baseDesignerNode is BaseGridNode gridNode)
            {
                if (gridNode.IsSDTBased)
                    return gridNode.SDT;

                return GetVariableSDT((BaseDesignerNode)gridNode.Parent);
            }

            if (baseDesignerNode is AttributesNode attributesNode)
            {
                // A ReferenceSDT is what marks this attributes node as bound to a structured
                // data type. Without it, the search keeps climbing to the parent.
                if (attributesNode.ReferenceSDT != null)
                    return attributesNode.SDT;

                return GetVariableSDT((BaseDesignerNode)baseDesignerNode.Parent);
            }

            // Unlike grids and attributes nodes, a layout content node without its own SDT
            // reference ends the search with an empty string instead of climbing further.
            if (baseDesignerNode is LayoutContentNode layoutContentNode)
            {
                if (layoutContentNode.ReferenceSDT != null)
                    return layoutContentNode.SDT;
            }

            return string.Empty;
        }

        // Returns the SDT reference and, through levelSDT, the SDT level the node sits in; every
        // branch assigns levelSDT, and the root gives null with an empty level.
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            if (node.Parent == null)
            {
                levelSDT = string.Empty;
                return null;
            }

            // A node placed directly among grid columns takes the SDT and level of the grid two
            // levels up.
            if (node.Parent is GridColumnsNode)
            {
                BaseGridNode gridColumnsNode = node.Parent.Parent as BaseGridNode;
                levelSDT = gridColumnsNode.GridLevelSDT;
                return gridColumnsNode.ReferenceSDT;
            }

            // Any parent other than an attributes node is skipped, and the same checks are
            // repeated one level higher.
            AttributesNode attributesNode = node.Parent as AttributesNode;
            if (attributesNode == null)
            {
                return GetParentSDTAndLevel((BaseDesignerNode)node.Parent, out levelSDT);
            }

            if (attributesNode.ReferenceSDT != null)
            {
                levelSDT = attributesNode.LevelSDT;
                return attributesNode.ReferenceSDT;
            }

            // The attributes node has no SDT of its own, so its container decides; for a free
            // style section the grid sits one level above that section.
            if (node.Parent.Parent is FreeStyleSectionNode)
            {
                BaseGridNode freeStyleGridNode = node.Parent.Parent.Parent as BaseGridNode;
                levelSDT = freeStyleGridNode.GridLevelSDT;
                return freeStyleGridNode.ReferenceSDT;
            }

            // A layout content node's own SDT wins and carries no level; otherwise the grid above
            // the layout content supplies both values.
            if (node.Parent.Parent is LayoutContentNode layoutContentNode)
            {
                if (layoutContentNode.ReferenceSDT != null)
                {
                    levelSDT = string.Empty;
                    return layoutContentNode.ReferenceSDT;
                }

                BaseGridNode gridNode = node.Parent.Parent.Parent as BaseGridNode;
                levelSDT = gridNode.GridLevelSDT;
                return gridNode.ReferenceSDT;
            }

            return GetParentSDTAndLevel((BaseDesignerNode)node.Parent, out levelSDT);
        }

        // Only contextual help is emitted here; the grid type and grid node are not consulted.
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            AppendContextualHelpLoadEventInitializationCode(sb);
        }

        private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
        {
            // Help in the load event is written only when a help value is set and the node is
            // generated as a web component.
            if (!string.IsNullOrEmpty(ContextualHelpValue) && (this.IsWebFormAsControl() == WebFormGenerators_Enum.WebComponent))
            {
                AppendContextHelpUserControlLoadCode(sb);
            }
        }

        internal void AppendInitializationCode(StringBuilder sb)
        {
            AppendVisibilityInitializationCode(sb);
            AppendContextualHelpInitializationCode(sb);
        }

        // Emits a line hiding the control only for nodes marked not visible.
        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            if (Visible)
                return;

            // Grid column items get no visibility line from this method.
            if (this.Parent is GridColumnsNode)
                return;

            // Outside a web panel, and for standalone nodes inside one, only the variable control
            // is hidden; other nodes in a web panel hide their table container, which holds the
            // label and variable together.
            if (this.IsWebFormAsControl() != WebFormGenerators_Enum.WebPanel)
            {
                _ = sb.AppendLine(GetControlName("Variable") + ".Visible = False");
            }
            else if (this.IsStandalone())
            {
                _ = sb.AppendLine(GetControlName("Variable") + ".Visible = False");
            }
            else
            {
                _ = sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
            }
        }

        // True when any ancestor is a grid columns or free style section node; the inline help
        // path then returns early for such nodes.
        private bool ContextHelpIsInitializedInLoadEvent()
        {
            return base.IsInsideParentType<GridColumnsNode>() || base.IsInsideParentType<FreeStyleSectionNode>();
        }

        internal void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            // ContextualHelpValue is copied into the generated code as an expression, not as a
            // quoted literal, so nothing is emitted when it is empty, and hidden nodes also get no
            // help.
            if (string.IsNullOrEmpty(ContextualHelpValue))
                return;

            if (!Visible)
                return;

            WebFormGenerators_Enum webFormGenerator = this.IsWebFormAsControl();

            if (webFormGenerator == WebFormGenerators_Enum.WebPanel)
            {
                // In a grid column there is no separate help image, so the help is placed in the
                // column title as HTML; TitleFormat is set to 3 on the line before the HTML title.
                if (this.Parent is GridColumnsNode)
                {
                    _ = sb.AppendLine(GetControlName("Variable") + ".TitleFormat = 3");
                    // The title is built from a left-floated description div and a help div whose
                    // title attribute holds the help value, encoded by
                    // LanviRaEncodeForHtmlAttribute.Udp when the generated code runs.
                    _ = sb.AppendLine(GetControlName("Variable")
                                      + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + Description + "</div><div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
                }
                else
                {
                    _ = sb.AppendLine(GetControlName("ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
                }
            }
            else
            {
                if (ContextHelpIsInitializedInLoadEvent())
                    return;

                if (webFormGenerator == WebFormGenerators_Enum.WebComponent)
                {
                    AppendContextHelpUserControlLoadCode(sb);
                }
            }
        }

        // This expects an enclosing WebFormNode, whose generated names give the shared list
        // item variable and the list that collects all help entries. The item variable is reused,
        // so each entry is created anew before it is added.
        private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
        {
            // Climbs parent by parent to the nearest WebFormNode, whose generated names identify
            // the item variable and the help list.
            object webFormParent = this.Parent;
            while (webFormParent != null && !(webFormParent is WebFormNode))
                webFormParent = ((BaseDesignerNode)webFormParent).Parent;
            WebFormNode webFormNode = webFormParent as WebFormNode;
            string controlItemName = webFormNode.GetGeneratedName("ContextualHelpControlsListItem");

            _ = sb.AppendLine("&" + controlItemName + " = new K2BControlsList.ControlsListItem()");
            _ = sb.AppendLine("&" + controlItemName + ".AttachedControl = " + GetControlName("Variable") + ".InternalName");

            // Dynamic controls (radio groups, grid combo boxes, description text blocks) and edit
            // controls get their help positioned above the control.
            if (IsDynamicControlInfo || IsControlInfo(LanviRaControlType_Enum.Edit))
            {
                _ = sb.AppendLine("&" + controlItemName + ".Position = \"up\"");
            }

            _ = sb.AppendLine("&" + controlItemName + ".Html = " + this.ContextualHelpValue);

            _ = sb.AppendLine("&" + webFormNode.GetGeneratedName("ContextualHelpControlsList") + ".Add(&" + controlItemName + ")");
        }

        // Radio groups and grid combo boxes always count as dynamic, and a KB text block counts
        // only when its input type is Descriptions; every other control kind is not dynamic.
        internal bool IsDynamicControlInfo
        {
            get
            {
                if (this.IsControlInfo(LanviRaControlType_Enum.RadioGroup) || this.IsControlInfo(LanviRaControlType_Enum.GridComboBox))
                    return true;

                if (!this.IsControlInfo(LanviRaControlType_Enum.KBTextBlock))
                    return false;

                // A child ControlInfoNode takes precedence over the input type of the underlying
                // SDT item.
                ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();

                if (controlInfoNode != null)
                    return controlInfoNode.InputType == ATT.InputType_Enum.Descriptions;

                // Without a ControlInfoNode, the input type is read from the object the SDT item
                // is based on, looked up in the model by key.
                SDTItem sdtItem = this.GetSDTFromReference(SDT).Item(FieldSpecifier);
                KBObject sdtAttribute = this.KBObject.Model.Get(sdtItem.BasedOn.Key);
                return sdtAttribute.GetPropertyValue<int>("InputType") == (int)ATT.InputType_Enum.Descriptions;
            }
        }

        // A child ControlInfoNode overrides the control type; otherwise the ControlType property
        // of the object the SDT item is based on is compared as an int with the requested type.
        internal bool IsControlInfo(LanviRaControlType_Enum controlType)
        {
            KBObject sdtAttributeType;

            ControlInfoNode childByType = this.GetChildByType<ControlInfoNode>();

            if (childByType != null)
            {
                return childByType.ControlType == controlType;
            }

            SDTItem item = this.GetSDTFromReference(SDT).Item(FieldSpecifier);

            // An SDT item based on nothing, or on a key the model cannot resolve, never matches
            // any control type.
            if (item.BasedOn == null)
            {
                return false;
            }

            sdtAttributeType = (KBObject)this.KBObject.Model.Get(item.BasedOn.Key);

            if (sdtAttributeType == null)
            {
                return false;
            }

            // Attributes and domains both carry a ControlType property; an object of any other
            // kind does not match.
            if (sdtAttributeType is Attribute)
                return ((Attribute)sdtAttributeType).GetPropertyValue<int>("ControlType") == (int)controlType;

            if (sdtAttributeType is Domain)
                return ((Domain)sdtAttributeType).GetPropertyValue<int>("ControlType") == (int)controlType;

            return false;
        }
    }
    #endregion
    #endregion
}
