/*
 * Models an SDT field shown as a variable in a generated web panel and writes lines of panel code
 * into a StringBuilder. The lookup methods climb the designer tree through Parent links to find
 * which SDT reference and level name the field belongs to, with each parent node type handled by
 * its own rule. The emitters write visibility and contextual help code, choosing the form of each
 * line by the web form generator of the containing WebFormNode (Legacy or Web3). For Web3 forms,
 * help is added as a controls list item, and its position depends on control type checks. Those
 * checks read a child ControlInfoNode when one exists and otherwise read the attribute or domain
 * behind the SDT field.
 */
using System;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Env.Views;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.MessagesRepository;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Report;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.Documentation.Refman.Reports;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Objects.Controls;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ControlDef and VariableDef attributes declare the controls and variables this node can
    // own, each with a name template containing {InternalName}; "Variable" and "ContextHelpImage"
    // are the entries later read through GetProperty(...).InternalName.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("ContextHelpImage", ControlType_Enum.GxUserControl, ControlVisibilityType_Enum.AsNeededInLogic, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("TableContainer", ControlType_Enum.GxUserControl, ControlVisibilityType_Enum.AsNeededInLogic, "Table_Container_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.GxUserControl, ControlVisibilityType_Enum.AsNeededInLogic, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.GxUserControl, ControlVisibilityType_Enum.AsNeededInLogic, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.GxUserControl, ControlVisibilityType_Enum.AsNeededInLogic, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.GxUserControl, ControlVisibilityType_Enum.AsNeededInLogic, "{InternalName}_var_RightText", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.AlwaysInline, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.AlwaysInline, "S_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.AlwaysInline, "GridKey_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.GxUserControl, ControlVisibilityType_Enum.AsNeededInLogic, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.GxUserControl, ControlVisibilityType_Enum.AsNeededInLogic, "{InternalName}_var_LeftText", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.AlwaysInline, "SelectionSummary_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.GxUserControl, ControlVisibilityType_Enum.AsNeededInLogic, "SDTVar_{InternalName}", true)]
    public class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        /// <summary>
        /// Since the sdt variable can be used in several places, the logic for the parent can be different; this method
        /// contains the logic to obtain the sdt variable related to the parent.
        /// </summary>
        public string GetVariableSDT()
        {
            // Starts the search from the direct parent; a node with no parent throws instead of
            // returning an empty name.
            BaseDesignerNode node = this.Parent;

            if (node == null)
            {

                throw new WebPanelDesignerException(MessageRepository.WPGENErrorEmptyEmptyParent(Field));
            }

            return GetVariableSDT(node);
        }

        // Resolves the SDT name from the given node's type: column-type grids answer with their
        // container grid, other grids and layouts with a parent part recurse upward, and an
        // AttributesNode answers with its parent's text. A null node fails every type test and
        // yields string.Empty, so recursion ends at the root of the tree.
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            BaseGridNode gridNode = null;
            AttributesNode attrNode = null;
            LayoutContentNode layout = null;

            if (baseDesignerNode is BaseGridNode)
            {
                gridNode = (BaseGridNode)baseDesignerNode;

                // These three column node types hold the grid reference directly; any other grid
                // type defers to its own parent.
                if (gridNode is WorkWithColumnsNode|| gridNode is BCWizColumnsNode ||gridNode is ColumnsNode)
                {
                    return gridNode.Container.Grid.ToString();
                }
                else
                {
                    return GetVariableSDT(gridNode.Parent);
                }
            }

            if (baseDesignerNode is AttributesNode)
            {
                attrNode = (AttributesNode)baseDesignerNode;
                // Example: for a field under an AttributesNode whose parent prints as "Items", the
                // result is "Items".
                return attrNode.Parent.ToString();
            }

            if (baseDesignerNode is LayoutContentNode)
            {
                layout = (LayoutContentNode)baseDesignerNode;

                if (layout.Parent.ParentPart != null)
                    return GetVariableSDT(layout.Parent.ParentPart);
            }

            return string.Empty;
        }

        // Returns the SDT reference the field belongs to and, through levelSDT, the level name
        // inside it. Every branch assigns levelSDT before returning, and a node without a parent
        // ends the search with null and an empty level.
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            BaseGridNode gridNode;
            AttributesNode attrNode;
            BaseGridNode grid;
            LayoutContentNode layout;

            if (node.Parent == null)
            {
                levelSDT = string.Empty;
                return null;
            }

            //When the node is a grid column, the SDT is the one of its grid.
            if (node.Parent is GridColumnsNode)
            {
                // A grid column sits two levels below its grid: the column list, then the grid
                // node itself.
                gridNode = node.Parent.Parent as BaseGridNode;
                levelSDT = gridNode.GetVariableSDT();
                return gridNode.Container.Grid;
            }

            if (node.Parent is AttributesNode)
            {
                attrNode = node.Parent as AttributesNode;

                // An AttributesNode with its own SDT takes priority over the freestyle and layout
                // cases below.
                if (attrNode.SDT != null)
                {
                    levelSDT = attrNode.Parent.ToString();
                    return attrNode.SDT;
                }

                // forinclude case.
                if (node.Parent.Parent is FreeStyleSectionNode)
                {
                    grid = node.Parent.Parent.Parent as BaseGridNode;
                    levelSDT = grid.GetVariableSDT();
                    return grid.Container.Grid;
                }

                if (node.Parent.Parent is LayoutContentNode)
                {
                    layout = node.Parent.Parent as LayoutContentNode;

                    if (layout.SDT != null)
                    {
                        // A layout with its own SDT reports an empty level name, unlike the grid
                        // branches, which report the grid's variable name.
                        levelSDT = string.Empty;
                        return layout.SDT;
                    }

                    grid = node.Parent.Parent.Parent as BaseGridNode;
                    levelSDT = grid.GetVariableSDT();
                    return grid.Container.Grid;
                }

                // An AttributesNode matching none of the cases, like any other parent type below,
                // repeats the search one level higher with the parent as the new node.
                return GetParentSDTAndLevel(node.Parent, out levelSDT);
            }

            return GetParentSDTAndLevel(node.Parent, out levelSDT);
        }

        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, System.Text.StringBuilder sb)
        {
            // Add another type of grid if something besides the context help needs initialization in the panel Load event.
            AppendContextualHelpLoadEventInitializationCode(sb);
        }

        private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
        {
            // Emits only when help text exists and the form uses the Web3 generator; unlike
            // AppendContextualHelpInitializationCode, this path does not check Visible.
            if (!string.IsNullOrEmpty(ContextualHelpValue))
            {
                WebFormNode webFormNode = this.Container.Genexus as WebFormNode;

                if (webFormNode.GetWebFormGenerator() == WebFormGenerators_Enum.Web3)
                {
                    AppendContextHelpUserControlLoadCode(sb);
                }
            }
        }

        internal void AppendInitializationCode(StringBuilder sb)
        {
            // Visibility lines are written before the contextual help lines into the same builder.
            AppendVisibilityInitializationCode(sb);
            AppendContextualHelpInitializationCode(sb);
        }

        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            // Visible nodes need no code, and nodes directly under grid columns get no visibility
            // line here.
            if (Visible)
            {
                return;
            }

            if (this.Parent is GridColumnsNode)
            {
                return;
            }

            if ((this.Container.Genexus as WebFormNode).GetWebFormGenerator() == WebFormGenerators_Enum.Legacy)
            {
                // Legacy inside a grid hides the variable control itself; outside a grid it hides
                // the whole table container instead. Example: a Variable internal name V gives
                // "V.Visible = False".
                if (this.IsInsideGrid)
                {
                    sb.AppendLine(this.GetProperty("Variable").InternalName + ".Visible = False");
                    return;
                }
                sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
                return;
            }

            // Every generator other than Legacy hides only the variable control, whether or not it
            // is inside a grid.
            sb.AppendLine(this.GetProperty("Variable").InternalName + ".Visible = False");
        }

        private bool ContextHelpIsInitializedInLoadEvent()
        {
            return (this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>());
        }

        internal void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            // Help is skipped when there is no text or when the node is hidden.
            if (string.IsNullOrEmpty(ContextualHelpValue) || !Visible)
            {
                return;
            }

            // Store to avoid repeating the calls, since "this" (the SDTVariable node) does not change:
            Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum webGenerator = (this.Container.Genexus as WebFormNode).GetWebFormGenerator();

            if (webGenerator == WebFormGenerators_Enum.Legacy)
            {
                // Legacy outside grid columns puts the help text on the tooltip of the separate
                // ContextHelpImage control.
                if (!(this.Parent is GridColumnsNode))
                {
                    sb.AppendLine(this.GetProperty("ContextHelpImage").InternalName + ".TooltipText = " + ContextualHelpValue);
                    return;
                }

                // Legacy within grid columns builds the help into the column title instead. With
                // description D and help value H, the Title is the HTML string <div
                // class="LanviRaSection_FloatLeft">D</div><div class="K2BContextHelp" title="…"/>.
                // The title attribute's content is H passed through
                // LanviRaEncodeForHtmlAttribute.Udp in the generated code.
                sb.AppendLine(this.GetProperty("Variable").InternalName + ".TitleFormat = 3");

                sb.AppendLine(this.GetProperty("Variable").InternalName + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" +
                                    this.Description + @"</div><div class=""K2BContextHelp"" title=""' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
                return;
            }

            // Inside grid columns and freestyle sections the context help is initialized in the Load event.
            if (ContextHelpIsInitializedInLoadEvent())
            {
                return;
            }

            // Generators other than Legacy and Web3 emit no help code at this point.
            if (webGenerator == WebFormGenerators_Enum.Web3)
            {
                AppendContextHelpUserControlLoadCode(sb);
            }
        }

        private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
        {
            // To avoid repeated calls to the code, the node is stored in a variable; although it is very unlikely that the parent of this node
            // changes between calls since the node reference should remain the same:
            WebFormNode webFormNode = this.Container.Genexus as WebFormNode;

            // The names of the item variable and the list variable come from WebFormNode
            // properties. The item is reassigned with new on every call, so one variable can serve
            // every control added to the list.
            string controlsListItemVariable = (string)webFormNode.GetProperty("ContextualHelpControlsListItem");

            sb.AppendLine("&" + controlsListItemVariable + " = new K2BControlsList.ControlsListItem()");
            sb.AppendLine("&" + controlsListItemVariable + ".AttachedControl = " + this.GetProperty("Variable").InternalName + ".InternalName");

            // Image-like and rich text controls get Position "up"; other controls leave the
            // position unset.
            if (this.IsDynamicControlInfo || this.IsControlInfo(LanviRaControlType_Enum.RICH_TEXT))
            {
                sb.AppendLine("&" + controlsListItemVariable + ".Position = \"up\"");
            }

            sb.AppendLine("&" + controlsListItemVariable + ".Html = " + ContextualHelpValue);

            // Example: with item variable I, list L, control V and help value H, the lines are "&I
            // = new K2BControlsList.ControlsListItem()", "&I.AttachedControl = V.InternalName",
            // "&I.Html = H" and "&L.Add(&I)".
            sb.AppendLine("&" + (string)webFormNode.GetProperty("ContextualHelpControlsList") + ".Add(&" + controlsListItemVariable + ")");
        }

        internal bool IsDynamicControlInfo
        {
            get
            {
                // Blob and internal images count as dynamic at once; a plain IMAGE control counts
                // only when its input type is also InputImage.
                if (
                    IsControlInfo(LanviRaControlType_Enum.BLOB_IMAGE) ||
                    IsControlInfo(LanviRaControlType_Enum.INTERNAL_IMAGE)
                   )
                {
                    return true;
                }

                if (!IsControlInfo(LanviRaControlType_Enum.IMAGE))
                {
                    return false;
                }

                ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();

                if (controlInfoNode == null)
                {
                    // Reaching this line without a ControlInfoNode means IsControlInfo has just
                    // matched IMAGE through this same FieldSpecifier lookup. The InputType is then
                    // read from the object behind the field's Attribute path.
                    SDTItem field = (SDTItem)this.GetSDTFromReference(this.SDT).GetProperty<object>(SDT.PropertiesId.SDTItems).GetItemOrNull<object>(FieldSpecifier);

                    KBObject sdtField = (KBObject)this.AttrFromPath(field.GetPropertyValue<Jalnora.Common.Properties.KBObjectPath,
                                                                             KBObjectPath>("Attribute").GetOriginalObject());

                    return ((Jalnora.Common.Properties.PropertiesObject)sdtField).GetPropertyValue<int>("InputType") == (int)(InputType_Enum.InputImage);
                }

                // With a ControlInfoNode present, its control type decides instead of the SDT
                // field's properties.
                return controlInfoNode.ControlType == InputType_Enum.InputImage;
            }
        }

        internal bool IsControlInfo(LanviRaControlType_Enum controlType)
        {
            KBObject sdtField;

            // A child ControlInfoNode overrides the field definition; only without one is the SDT
            // item consulted.
            ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();

            if (controlInfoNode == null)
            {
                SDTItem field = (SDTItem)this.GetSDTFromReference(this.SDT).GetProperty<Jalnora.Common.Properties.KBObjectPath>(SDT.PropertiesId.SDTItems).GetItemOrNull<object>(FieldSpecifier);

                if (field == null)
                {
                    // A FieldSpecifier that names no item in the SDT yields false rather than an
                    // error.
                    return false;
                }

                sdtField = (KBObject)this.AttrFromPath(field.GetPropertyValue<Jalnora.Common.Properties.KBObjectPath,
                                                               KBObjectPath>("Attribute").GetOriginalObject());
                // The ControlType property is compared as an integer against the enum's value, for
                // both attributes and domains.
                if (sdtField is Jalnora.Genexus.Common.Objects.Attribute)
                {
                    return ((Jalnora.Common.Properties.PropertiesObject)(sdtField as Jalnora.Genexus.Common.Objects.Attribute)).GetPropertyValue<int>("ControlType") == (int)controlType;
                }
                else
                {
                    if (sdtField is Domain)
                    {
                        return ((Jalnora.Common.Properties.PropertiesObject)(sdtField as Domain)).GetPropertyValue<int>("ControlType") == (int)controlType;
                    }
                }

            }
            else
            {
                return controlInfoNode.ControlTypeExtendedInfo == controlType;
            }

            // Reached only when the field's underlying object is neither an Attribute nor a
            // Domain; such fields never match any control type.
            return false;
        }
    }
}
