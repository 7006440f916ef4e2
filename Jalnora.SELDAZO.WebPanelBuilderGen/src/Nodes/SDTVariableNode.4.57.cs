/*
 * Generates event-code statements for a designer node bound to one field of a structured data type
 * variable, and resolves which server variable and SDT level that field belongs to. The resolving
 * methods walk up the Parent chain through grids, attribute groups, free-style sections and layout
 * contents until an ancestor supplies the variable or SDT. The generating methods append lines to
 * a caller's StringBuilder, first visibility and then contextual help. Contextual help is emitted
 * by either the initialization path or the load-event path, depending on the web form generator
 * and on whether the node sits inside grid columns or a free-style section. Control-type checks
 * prefer a ControlInfoNode child and otherwise read the ControlType property of the attribute or
 * domain behind the SDT item.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Controls;

using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Model;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.Variables;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;


using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Controls;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Services;
using LanviRa.Utils;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Provider;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The VariableDef and ControlDef attributes declare the generated variables and controls this
    // node owns, each with a name pattern built around the {InternalName} placeholder.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.WriteOnly, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.WriteOnly, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.WriteOnly, "S_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.WriteOnly, "GridKey_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Literal, ControlVisibilityType_Enum.All, "SDTVar_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Literal, ControlVisibilityType_Enum.All, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Literal, ControlVisibilityType_Enum.All, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Literal, ControlVisibilityType_Enum.All, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Literal, ControlVisibilityType_Enum.All, "Table_Container_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Literal, ControlVisibilityType_Enum.All, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Literal, ControlVisibilityType_Enum.All, "{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Literal, ControlVisibilityType_Enum.All, "{InternalName}_var_ContextHelpImage", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem , IGetAvailableConditionalColumnClasses
    {
        #region GetVariableSDT
        // Walks upward until an ancestor supplies a server variable. A null argument, an unmatched
        // node type, or a layout content without an SDT yields string.Empty, which also ends the
        // recursion at the root.
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            if (baseDesignerNode is BaseGridNode)
            {
                BaseGridNode gridNode = baseDesignerNode as BaseGridNode;
                if (gridNode.HasServerVariable)
                {
                    return gridNode.ServerVariable;
                }
                // A grid without its own server variable defers to whatever encloses it.
                return GetVariableSDT(gridNode.Parent as BaseDesignerNode);
            }
            else if (baseDesignerNode is AttributesNode)
            {
                AttributesNode attributes = baseDesignerNode as AttributesNode;
                // An empty SDTLevel means the attributes map the top level of their SDT, so their
                // own server variable applies. A nested level has to take the variable from an
                // ancestor.
                if (string.IsNullOrEmpty(attributes.SDTLevel))
                {
                    return attributes.ServerVariable;
                }
                return GetVariableSDT(baseDesignerNode.Parent as BaseDesignerNode);
            }
            else if (baseDesignerNode is LayoutContentNode)
            {
                LayoutContentNode contentNode = baseDesignerNode as LayoutContentNode;
                if (contentNode.SDT != null)
                {
                    return contentNode.ServerVariable;
                }
            }
            return string.Empty;
        }
        #endregion

        #region GetLevelSDTComplete

        // Returns the SDT reference and level from the nearest qualifying ancestor, judged by the
        // node's parent and grandparents rather than the node itself. A node with no parent gets
        // null and an empty level.
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            if (node.Parent == null)
            {
                levelSDT = string.Empty;
                return null;
            }
            else if (node.Parent is GridColumnsNode)
            {
                // Assumes a GridColumnsNode always sits directly under a BaseGridNode, so the grid
                // is two levels up.
                BaseGridNode gridNode = node.Parent.Parent as BaseGridNode;
                levelSDT = gridNode.SDTLevel;
                return gridNode.SDT;
            }
            else if (node.Parent is AttributesNode)
            {
                AttributesNode attributes = node.Parent as AttributesNode;
                // Attributes that name their own SDT take precedence over any enclosing grid.
                if (attributes.SDT != null)
                {
                    levelSDT = attributes.SDTLevel;
                    return attributes.SDT;
                }
                else if (node.Parent.Parent is FreeStyleSectionNode)
                {
                    // Attributes inside a free-style section inherit from the grid three levels
                    // up.
                    BaseGridNode gridNode = node.Parent.Parent.Parent as BaseGridNode;
                    levelSDT = gridNode.SDTLevel;
                    return gridNode.SDT;
                }
                else if (node.Parent.Parent is LayoutContentNode)
                {
                    LayoutContentNode layoutNode = (node.Parent.Parent as LayoutContentNode);
                    if (layoutNode.SDT != null)
                    {
                        // A layout content bound directly to an SDT maps its top level, hence the
                        // empty level string.
                        levelSDT = string.Empty;
                        return layoutNode.SDT;
                    }
                    BaseGridNode gridNode = node.Parent.Parent.Parent as BaseGridNode;
                    levelSDT = gridNode.SDTLevel;
                    return gridNode.SDT;
                }
            }

            // Parents that match none of the cases above, including attributes whose grandparent
            // is some other node type, continue the search one level higher.
            return GetParentSDTAndLevel(node.Parent as BaseDesignerNode, out levelSDT);
        }
        #endregion

        #region AppendLoadEventInitializationCode
        // Only contextual help is emitted here; grid_type and gridNode do not change the output.
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            AppendContextualHelpLoadEventInitializationCode(sb);
        }
        #endregion

        #region AppendContextualHelpLoadEventInitializationCode
        // Unlike the initialization path, this method checks neither Visible nor the enclosing
        // parent type. It emits whenever help text exists and the generator is Abstract.
        private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
        {
            if (!string.IsNullOrEmpty(ContextualHelpValue))
            {
                if (this.GetWebFormGenerator() == WebFormGenerators_Enum.Abstract)
                {
                    AppendContextHelpUserControlLoadCode(sb);
                }
            }
        }
        #endregion

        #region AppendInitializationCode

        // Visibility lines are appended before contextual-help lines.
        internal void AppendInitializationCode(StringBuilder sb)
        {
            AppendVisibilityInitializationCode(sb);

            AppendContextualHelpInitializationCode(sb);
        }

        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            // Hidden nodes that are grid columns get no statement here.
            if (!this.Visible && !(this.Parent is GridColumnsNode))
            {
                // Under DefaultFL outside a grid, the whole table container is hidden, which takes
                // the label and side texts with it. Otherwise only the variable control is hidden.
                if (this.GetWebFormGenerator() == WebFormGenerators_Enum.DefaultFL && !this.IsInsideGrid())
                {
                    sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
                }
                else
                {
                    sb.AppendLine(this.GetPropertyVariableRef("Variable") + ".Visible = False");
                }
            }
        }

        #endregion

        #region ContextualHelpIsInitializedInLoadEvent
        // True when any ancestor is a grid-columns node or a free-style section. In those cases
        // the Abstract help registration belongs to the load event instead.
        private bool ContextHelpIsInitializedInLoadEvent()
        {
            return IsInsideParentType<GridColumnsNode>() || //CONTEXT HELP IN GRID COLUMN
                    IsInsideParentType<FreeStyleSectionNode>(); //CONTEXT HELP INSIDE SECTION
        }
        #endregion

        #region AppendContextualHelpInitializationCode
        internal void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            // Hidden nodes never get help code.
            if (!string.IsNullOrEmpty(this.ContextualHelpValue) && this.Visible)
            {
                WebFormGenerators_Enum webGeneratorType = this.GetWebFormGenerator();
                if (webGeneratorType == WebFormGenerators_Enum.DefaultFL)
                {
                    if (this.Parent is GridColumnsNode)
                    {
                        sb.AppendLine(this.GetPropertyVariableRef("Variable") + ".TitleFormat = 3");
                        // In a grid column the help is embedded in the column title as HTML: the
                        // description in one div, then a help div whose title attribute is the
                        // encoded help value. ContextualHelpValue is concatenated as an
                        // expression, not quoted as a literal.
                        sb.AppendLine(this.GetPropertyVariableRef("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + this.Description + "</div><div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + this.ContextualHelpValue + ") + '\"/>'");
                    }
                    else
                    {
                        // Outside a grid column the help text becomes the tooltip of the
                        // ContextHelpImage control.
                        sb.AppendLine(this.GetPropertyVariableRef("ContextHelpImage") + ".TooltipText = " + this.ContextualHelpValue);
                    }
                }
                else if (!this.ContextHelpIsInitializedInLoadEvent() && webGeneratorType == WebFormGenerators_Enum.Abstract)
                {
                    // Abstract nodes inside grid columns or sections are skipped here because
                    // ContextHelpIsInitializedInLoadEvent returns true for them.
                    AppendContextHelpUserControlLoadCode(sb);
                }
            }
        }
        #endregion

        #region AppendContextHelpUserControlLoadCode

        // Emits statements that create a controls-list item, attach it to the variable control by
        // internal name, set its HTML and add it to the form-wide list. The item and list variable
        // names come from properties of the root node, which must be a WebFormNode.
        private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
        {
            WebFormNode webFormNode = this.Instance.RootNode as WebFormNode;
            string ControlsListItemVar = (string)webFormNode.GetPropertyValue("ContextualHelpControlsListItem");

            sb.AppendLine("&" + ControlsListItemVar + " = new K2BControlsList.ControlsListItem()");
            sb.AppendLine("&" + ControlsListItemVar + ".AttachedControl = " + this.GetPropertyVariableRef("Variable") + ".InternalName");

            // Dynamic combos and list boxes, description-input edits and plain combo boxes place
            // the help "up".
            if (this.IsDynamicControlInfo || this.IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.ComboBox))
            {
                sb.AppendLine("&" + ControlsListItemVar + ".Position = \"up\"");
            }

            sb.AppendLine("&" + ControlsListItemVar + ".Html = " + ContextualHelpValue);

            sb.AppendLine("&" + (string)webFormNode.GetPropertyValue("ContextualHelpControlsList") + ".Add(&" + ControlsListItemVar + ")");
        }
        #endregion

        // True for dynamic combo or list boxes, and for Edit controls whose input type is
        // Descriptions. The input type comes from a ControlInfoNode child when one exists,
        // otherwise from the attribute behind the SDT item.
        internal bool IsDynamicControlInfo
        {
            get
            {
                if (this.IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.DynamicComboBox) ||
                    this.IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.DynamicListBox))
                {
                    return true;
                }
                else if (this.IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.Edit))
                {
                    ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
                    if (controlInfoNode != null)
                    {
                        return controlInfoNode.InputType == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
                    }
                    else
                    {
                        SDTItem item = GetSDTFromReference(this.SDT).GetItemByFieldSpecifier(this.FieldSpecifier);

                        KBObject attribute = KnowledgeBase.Current.Model.Objects.Get(item.PropertyId);
                        return ((PropertiesObject)attribute).GetPropertyValue<int>("InputType") == (int)Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
                    }
                }
                return false;
            }
        }

        // A ControlInfoNode child decides the control type outright. Without one, the SDT item for
        // FieldSpecifier is resolved to a knowledge-base object through its PropertyId.
        internal bool IsControlInfo(ControlInfoNode.LanviRaControlType_Enum controlType)
        {
            ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
            if (controlInfoNode != null)
            {
                return controlInfoNode.LanviRaLogicalControlType == controlType;
            }
            else
            {
                SDTItem item = GetSDTFromReference(this.SDT).GetItemByFieldSpecifier(this.FieldSpecifier);
                // A field specifier that matches no SDT item yields false.
                if (item != null)
                {
                    KBObject attribute = KnowledgeBase.Current.Model.Objects.Get(item.PropertyId);

                    // Attributes and domains both compare their ControlType property as an int
                    // against the enum value. Any other object kind yields false.
                    if (attribute is Jalnora.Genexus.Common.Objects.Attribute || attribute is Jalnora.Genexus.Common.Objects.Domain)
                    {
                        if (attribute is Jalnora.Genexus.Common.Objects.Attribute)
                        {
                            return ((PropertiesObject)attribute).GetPropertyValue<int>("ControlType") == (int)controlType;
                        }
                        else
                        {
                            return ((PropertiesObject)attribute).GetPropertyValue<int>("ControlType") == (int)controlType;
                        }
                    }
                }
                return false;
            }
        }
    }
}
