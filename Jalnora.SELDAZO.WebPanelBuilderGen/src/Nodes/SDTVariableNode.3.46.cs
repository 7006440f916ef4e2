/*
 * Part of a designer node for a variable bound to an SDT field. It finds the SDT that governs the
 * node by climbing Parent links, and writes generated code lines into a StringBuilder that hide
 * the control or attach contextual help. GetVariableSDT and GetParentSDTAndLevel recurse until a
 * grid, attributes or layout-content ancestor supplies the SDT. The Append methods branch on the
 * WebFormGenerator of the language node cast to WebFormNode. IsControlInfo and
 * IsDynamicControlInfo prefer a child ControlInfoNode, and otherwise read properties of the
 * attribute or domain behind the SDT item.
 */
using System;
using System.Text;

using Artech.Core.UI;
using Artech.Core.FileTypes;
using Artech.Core.Helpers;

using Artech.Core.Helpers.UI;
using System.Drawing.Design;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Language.Services;
using Artech.Architecture.Common.Objects;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CodeGeneration;

using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Properties.Categories;

using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Helpers.CalculatedInformation;

using Artech.Genexus.Common.Properties.ATT;
using Artech.Genexus.Common.Properties.DOM;
using Artech.Genexus.Common.Properties.SDT;

using Artech.Udm.Framework;

using LanviRa.UI.ColumnConditional;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Forms;

using Jalnora.SELDAZO.Common.Utils;
using LanviRa.Utils;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using SELDAZO.Packages.Editors.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef or VariableDef pairs a key with a name pattern containing {InternalName},
    // and every one is marked DoNotCodeGenerate. The keys are what GetControlData looks up below,
    // such as "Variable" and "ContextHelpImage".
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("ContextHelpImage", ControlType_Enum.SELDAZOWebControlTextBlock, ControlVisibilityType_Enum.DoNotCodeGenerate, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("TableContainer", ControlType_Enum.SELDAZOWebControlTextBlock, ControlVisibilityType_Enum.DoNotCodeGenerate, "Table_Container_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.SELDAZOWebControlTextBlock, ControlVisibilityType_Enum.DoNotCodeGenerate, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.SELDAZOWebControlTextBlock, ControlVisibilityType_Enum.DoNotCodeGenerate, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.SELDAZOWebControlTextBlock, ControlVisibilityType_Enum.DoNotCodeGenerate, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.SELDAZOWebControlTextBlock, ControlVisibilityType_Enum.DoNotCodeGenerate, "{InternalName}_var_RightText", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.DoNotCodeGenerate, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.DoNotCodeGenerate, "S_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.DoNotCodeGenerate, "GridKey_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.SELDAZOWebControlTextBlock, ControlVisibilityType_Enum.DoNotCodeGenerate, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.SELDAZOWebControlTextBlock, ControlVisibilityType_Enum.DoNotCodeGenerate, "{InternalName}_var_LeftText", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.DoNotCodeGenerate, "SelectionSummary_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.SELDAZOWebControlTextBlock, ControlVisibilityType_Enum.DoNotCodeGenerate, "SDTVar_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,
        IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        // Returns the SDT name governing a node by walking up the tree. For example, an attributes
        // node with SDTLevel "Items" under an SDT grid named X defers to its parent, and the grid
        // returns X.
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            BaseGridNode baseGridNode = baseDesignerNode as BaseGridNode;
            if (baseGridNode != null)
            {
                // A grid that is not an SDT grid gives no answer itself, so the search continues
                // from its parent.
                if (baseGridNode.IsSDTGrid)
                    return baseGridNode.SDTName;

                return GetVariableSDT((BaseDesignerNode)baseGridNode.Parent);
            }

            AttributesNode attributesNode = baseDesignerNode as AttributesNode;
            if (attributesNode != null)
            {
                // An empty SDTLevel marks the attributes node as the top of the SDT, so its own
                // name applies; a non-empty level means the name comes from an ancestor.
                if (String.IsNullOrEmpty(attributesNode.SDTLevel))
                    return attributesNode.SDTName;

                return GetVariableSDT((BaseDesignerNode)baseDesignerNode.Parent);
            }

            LayoutContentNode layoutContentNode = baseDesignerNode as LayoutContentNode;
            if (layoutContentNode != null && layoutContentNode.SDT != null)
                return layoutContentNode.SDTName;

            // Any other node type ends the search with an empty string rather than recursing
            // further.
            return string.Empty;
        }

        // Returns the SDT reference and, through levelSDT, its level for the nearest governing
        // ancestor. At the root both are empty: the result is null and the level is "".
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            if (node.Parent == null)
            {
                levelSDT = string.Empty;
                return null;
            }

            // A column's parent is the GridColumnsNode, so the grid holding the SDT sits two
            // levels above the node.
            if (node.Parent is GridColumnsNode)
            {
                BaseGridNode baseGridNode = node.Parent.Parent as BaseGridNode;
                levelSDT = baseGridNode.SDTLevel;
                return baseGridNode.SDT;
            }

            AttributesNode attributesNode = node.Parent as AttributesNode;
            if (attributesNode == null)
            {
                // Parents that are not attributes nodes are skipped by recursing one level higher.
                return GetParentSDTAndLevel((BaseDesignerNode)node.Parent, out levelSDT);
            }

            // An attributes node carrying its own SDT wins and passes on its level.
            if (attributesNode.SDT != null)
            {
                levelSDT = attributesNode.SDTLevel;
                return attributesNode.SDT;
            }

            // An attributes node without an SDT inside a free-style section takes the SDT from the
            // grid three levels above the node.
            if (node.Parent.Parent is FreeStyleSectionNode)
            {
                BaseGridNode baseNode = node.Parent.Parent.Parent as BaseGridNode;
                levelSDT = baseNode.SDTLevel;
                return baseNode.SDT;
            }

            LayoutContentNode layoutNodeContent = node.Parent.Parent as LayoutContentNode;
            if (layoutNodeContent != null)
            {
                // Layout content without its own SDT defers to the grid above it; with one, the
                // level is reported as empty.
                if (layoutNodeContent.SDT == null)
                {
                    BaseGridNode layoutGridNode = node.Parent.Parent.Parent as BaseGridNode;
                    levelSDT = layoutGridNode.SDTLevel;
                    return layoutGridNode.SDT;
                }

                levelSDT = string.Empty;
                return layoutNodeContent.SDT;
            }

            // An attributes node without an SDT under any other parent continues the search from
            // that parent.
            return GetParentSDTAndLevel((BaseDesignerNode)node.Parent, out levelSDT);
        }

        // grid_type and gridNode are not used; only contextual help is written during the load
        // event.
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            AppendContextualHelpLoadEventInitializationCode(sb);
        }

        private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
        {
            // Code is written only when help text exists and the generator is icenium_mGxv2; the
            // same check appears in AppendContextualHelpInitializationCode.
            if (!String.IsNullOrEmpty(ContextualHelpValue))
            {
                if ((At.GetLanguage(this) as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.icenium_mGxv2)
                {
                    AppendContextHelpUserControlLoadCode(sb);
                }
            }
        }

        
        internal void AppendInitializationCode(StringBuilder sb)
        {
            // Visibility code is emitted first, then help code; the help step itself emits nothing
            // for hidden nodes.
            AppendVisibilityInitializationCode(sb);
            AppendContextualHelpInitializationCode(sb);
        }

        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            // Nothing is written for visible nodes or for grid columns.
            if (this.Visible)
                return;

            if (Parent is GridColumnsNode)
                return;

            // Any non-default generator hides the Variable control directly.
            if ((At.GetLanguage(this) as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum))
            {
                sb.AppendLine(this.GetControlData("Variable") + ".Visible = False");
                return;
            }

            // With the default generator, the Variable control is hidden only when
            // DoesNotBelongToFreeStyleSection is true. Otherwise the container named by
            // GetTableContainerControlName is hidden instead.
            if (DoesNotBelongToFreeStyleSection())
            {
                sb.AppendLine(this.GetControlData("Variable") + ".Visible = False");
            }
            else
            {
                sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
            }
        }

        // True when IsInsideParentType reports a GridColumnsNode or FreeStyleSectionNode ancestor.
        // In that case non-default generators leave help to AppendLoadEventInitializationCode.
        private bool ContextHelpIsInitializedInLoadEvent()
        {
            return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
        }

        internal void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            if (ContextualHelpValue.IsNOE()) return;

            if (!Visible) return;

            WebFormGenerators_Enum webFormGenerator = (At.GetLanguage(this) as WebFormNode).WebFormGenerator;
            // The default generator writes help for every parent type and returns, so the
            // load-event check below does not apply to it.
            if (webFormGenerator == default(WebFormGenerators_Enum))
            {
                if (Parent is GridColumnsNode)
                {
                    sb.AppendLine(this.GetControlData("Variable") + ".TitleFormat = 3");
                    // The generated title joins the Description in one div with a help div whose
                    // title attribute is the help expression. That expression is passed through
                    // LanviRaEncodeForHtmlAttribute.Udp in the generated code.
                    sb.AppendLine(this.GetControlData("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + Description + "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
                }
                else
                {
                    // Outside grid columns, the help expression becomes the tooltip of the
                    // ContextHelpImage control.
                    sb.AppendLine(this.GetControlData("ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
                }
                return;
            }

            if (ContextHelpIsInitializedInLoadEvent())
                return;

            // Of the non-default generators, only icenium_mGxv2 gets code here; the others produce
            // nothing.
            if (webFormGenerator == WebFormGenerators_Enum.icenium_mGxv2)
            {
                AppendContextHelpUserControlLoadCode(sb);
            }
        }

        // Emits statements that create a list item and attach it to the Variable control's
        // InternalName. They set the item's Html to the help expression and add it to the list.
        // Both variable names come from web form properties. For example, an item property
        // "CtxItem" yields "&CtxItem = new SELDAZOControlsList.ControlsListItem()".
        private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
        {
            WebFormNode webFormNode = At.GetLanguage(this) as WebFormNode;
            String torCtxHelpControlListItem = webFormNode.GetPropertyValue<String>("ContextualHelpControlsListItem");
            sb.AppendLine("&" + torCtxHelpControlListItem + " = new SELDAZOControlsList.ControlsListItem()");
            sb.AppendLine("&" + torCtxHelpControlListItem + ".AttachedControl = " + this.GetControlData("Variable") + ".InternalName");
            // Dynamic controls and LanviRaGrid controls also get Position set to "up".
            if (IsDynamicControlInfo || IsControlInfo(LanviRaControlType_Enum.LanviRaGrid))
                sb.AppendLine("&" + torCtxHelpControlListItem + @".Position = ""up""");
            sb.AppendLine("&" + torCtxHelpControlListItem + ".Html = " + this.ContextualHelpValue);
            sb.AppendLine("&" + webFormNode.GetPropertyValue<String>("ContextualHelpControlsList") + ".Add(&" + torCtxHelpControlListItem + ")");
        }
        // True for date dynamic and autocomplete controls, false for anything that is not a
        // dynamic control. A plain dynamic control is true only when its InputType is
        // Descriptions.
        internal bool IsDynamicControlInfo
        {
            get
            {
                ControlInfoNode controlInfoNode;
                if (IsControlInfo(LanviRaControlType_Enum.LanviRaDynamicControlDate))
                {
                    return true;
                }
                if (IsControlInfo(LanviRaControlType_Enum.LanviRaAutoComplete))
                {
                    return true;
                }
                if (!IsControlInfo(LanviRaControlType_Enum.LanviRaDynamicControl))
                    return false;

                if ((controlInfoNode = base.GetChildByType<ControlInfoNode>()) != null)
                {
                    // A child ControlInfoNode decides the input type; otherwise the object behind
                    // the SDT item decides.
                    return controlInfoNode.InputType == InputType_Enum.Descriptions;
                }

                // The SDT item is located by FieldSpecifier within the SDT obtained from
                // GetSDTFromReference.
                SDTItem attAndBasedOn = (SDTItem)GetSDTFromReference(SDT).GetItem(FieldSpecifier);

                PropertiesObject prop = (PropertiesObject)(At.GetLanguage(this).Environment.GetObject(attAndBasedOn.AttOrBasedOnItemReference.ID));

                return prop.GetPropertyValue<int>("InputType") == (int)InputType_Enum.Descriptions;
            }
        }

        // Compares the control type with a child ControlInfoNode's, or else with the ControlType
        // property of the referenced object compared as an int.
        internal bool IsControlInfo(LanviRaControlType_Enum controlType)
        {
            ControlInfoNode controlInfoNode;
            if ((controlInfoNode = base.GetChildByType<ControlInfoNode>()) != null)
            {
                return controlInfoNode.ControlType == controlType;
            }

            // Look in the attribute properties
            SDTItem attAndBasedOn = (SDTItem)GetSDTFromReference(SDT).GetItem(FieldSpecifier);

            // Can we find properties of the SDTItem's referenced attribute
            if (attAndBasedOn.AttOrBasedOnItemReference != null)
            {
                // Only attribute and domain objects are checked; any other referenced object, or
                // no reference at all, gives false.
                KBObject refereedObject = At.GetLanguage(this).Environment.GetObject(attAndBasedOn.AttOrBasedOnItemReference.ID);

                if (refereedObject is Jalnora.Genexus.Common.Objects.Attribute)
                {
                    return ((PropertiesObject)refereedObject as Jalnora.Genexus.Common.Objects.Attribute).GetPropertyValue<int>("ControlType") == (int)controlType;
                }

                if (refereedObject is Jalnora.Genexus.Common.Objects.Domain)
                {
                    return ((PropertiesObject)refereedObject as Jalnora.Genexus.Common.Objects.Domain).GetPropertyValue<int>("ControlType") == (int)controlType;
                }
            }

            return false;
        }
    }
}
