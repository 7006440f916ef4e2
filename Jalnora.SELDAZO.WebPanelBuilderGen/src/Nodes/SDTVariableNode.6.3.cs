/*
 * Works out which SDT and level an SDT-backed variable node belongs to by climbing its ancestors,
 * and writes event-code text into StringBuilders for that node. AppendInitializationCode emits
 * hiding code, then contextual help, then control-info setup, in that order.
 * AppendLoadEventInitializationCode adds contextual help through a separate load-event path. Both
 * paths pick their output from the enclosing WebFormNode's generator and from whether the node
 * sits under grid columns or a free-style section. IsControlInfo and IsDynamicControlInfo read the
 * control kind from a child ControlInfoNode when there is one, and otherwise from the attribute or
 * domain named by the SDT item's type.
 */
using System;
using System.Text;
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Services;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Layout;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Exceptions;
using Artech.Genexus.Common.Nodes.Layout;
using Artech.Genexus.Common.Nodes.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Stubs.Design;
using Artech.Genexus.Common.Parts.Structure;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Dependencies;
using Artech.Common.Properties;
using Artech.Common.Helpers.SuggestedPatterns;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.CommonNet.Nodes;


using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Intelligence;
using Jalnora.SELDAZO.ObjectDesigner.CodeParser.Types.Methods;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes register the node kind, its icons and the hidden controls, variables and
	// methods it owns. Each generated name is a template in which {InternalName} is replaced by
	// the node's internal name.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", ImageProperties = "ElementRelativePosition:Visible:Required", CaptionProperties = "SDT:Field")]
	[ControlDef("Label", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.HIDDEN, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.HIDDEN, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.HIDDEN, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.HIDDEN, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.HIDDEN, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.HIDDEN, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.HIDDEN, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.HIDDEN, "Table_Container_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.HIDDEN, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.HIDDEN, "{InternalName}_GridSettingsContainer", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.HIDDEN, "{InternalName}_Iterator", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.HIDDEN, "{InternalName}_MatchCount", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.HIDDEN, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.HIDDEN, "SelectionSummary_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.ADD_CONTROL_TO_GRID, MethodVisibilityType_Enum.HIDDEN, "&{InternalName}.CreateItem", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.LOAD, MethodVisibilityType_Enum.HIDDEN, "'{InternalName}_SetValues'", true)]
    [VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.HIDDEN, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.HIDDEN, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.HIDDEN, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.HIDDEN, "{InternalName}_SourceDPItem", true)]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.HIDDEN, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.HIDDEN, "GridKey_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IGridSDTVariableNode, IMethodsGenerator, IElementRelativePosition, IGridItem, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IStandardGridColumn, IStandardGridDataColumn, CommonGenerationHelpers.ICustomizableColumn, IVariablesGenerator, IVariablesDefinitionGenerator, IGetAvailableConditionalColumnClasses
	{
		#region Methods



        /// <summary>
        /// Gets the parent SDT and its level based on its place in the nodes hierarchy.
        /// </summary>
        /// <param name="node">A base designer node.</param> 
        /// <param name="levelSDT">The SDT level.</param>
        /// <returns>A <see cref="KBObjectReference"/> that represent the parent SDT.</returns>
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            // A node with no parent ends the upward search: the level is empty and no SDT is
            // found.
            if (node.GetParent() == null)
            {
                levelSDT = String.Empty;
                return null;
            }

            // Under grid columns, the grid is taken to be the grandparent, and the grid's LevelSDT
            // and EnhancedSDT are returned.
            if (node.GetParent() is GridColumnsNode)
            {
                BaseGridNode parentGrid = node.GetParent().GetParent() as BaseGridNode;
                levelSDT = parentGrid.LevelSDT;
                return parentGrid.EnhancedSDT;
            }
            else if (node.GetParent() is AttributesNode)
            {
                AttributesNode parentSDTNode = node.GetParent() as AttributesNode;

                // An AttributesNode that carries its own SDT wins over any grid or layout further
                // up.
                if (parentSDTNode.SDT != null)
                {
                    levelSDT = parentSDTNode.LevelSDT;
                    return parentSDTNode.SDT;
                }
                else if (node.GetParent().GetParent() is FreeStyleSectionNode)
                {
                    // For the chain attributes, then free-style section, then grid, the grid is
                    // three levels up and supplies the level and SDT.
                    BaseGridNode parentGridNode = node.GetParent().GetParent().GetParent() as BaseGridNode;
                    levelSDT = parentGridNode.LevelSDT;
                    return parentGridNode.EnhancedSDT;
                }
                else if (node.GetParent().GetParent() is LayoutContentNode)
                {
                    LayoutContentNode parentLayoutContent = node.GetParent().GetParent() as LayoutContentNode;

                    // A layout content with its own Structure returns that structure with an empty
                    // level. Otherwise the grid three levels up is used, as in the free-style
                    // case.
                    if (parentLayoutContent.Structure != null)
                    {
                        levelSDT = String.Empty;
                        return parentLayoutContent.Structure;
                    }

                    BaseGridNode layoutGridNode = node.GetParent().GetParent().GetParent() as BaseGridNode;
                    levelSDT = layoutGridNode.LevelSDT;
                    return layoutGridNode.EnhancedSDT;
                }
            }

            // Any other parent, or an AttributesNode that matched no case, repeats the search from
            // the parent, so the first matching ancestor decides. Example: node, then group, then
            // AttributesNode with an SDT: the first call recurses on the group, and the second
            // call returns that AttributesNode's SDT and LevelSDT.
            return this.GetParentSDTAndLevel((BaseDesignerNode)node.GetParent(), out levelSDT);

        } // GetParentSDTAndLevel()

        #region IGridDataColumn Members
     
        // The grid type and grid node are not used; only contextual-help code is added on this
        // load path.
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {

            AppendContextualHelpLoadEventInitializationCode(sb);

        } // AppendLoadEventInitializationCode()

        private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
        {
            // Code is written only when help text is set and the grandparent is a WebFormNode
            // whose generator is LanviRaAbstract.
            if (ContextualHelpValue != null && (this.GetParent().GetParent() as WebFormNode != null 
                && ((GetParent().GetParent() as WebFormNode).WebForm_Generator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.LanviRaAbstract)))
            {
                AppendContextHelpUserControlLoadCode(sb);
            }
        }

        #endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// Appends the initialization code implementation.
        /// </summary>
        internal void AppendInitializationCode(StringBuilder sb)
        {

            // Hiding code comes first, then help, then control-info setup. A hidden node writes no
            // help code, because the help step checks Visible itself.
            AppendVisibilityInitializationCode(sb);

            AppendContextualHelpInitializationCode(sb);

            AppendControlInfoInitialization(sb);
        }

        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            // Visible nodes need no code, since nothing has to be hidden.
            if (Visible)
            {
                return;
            }

            // Hidden nodes directly under grid columns get no hiding line here.
            if (GetParent() is GridColumnsNode)
            {
                return;
            }

            // With the GXDV generator under a web form, a checkbox hides only its variable. Any
            // other control hides its whole table container, so the label and side texts go with
            // it.
            if (this.GetParent().GetParent() is WebFormNode && (GetParent().GetParent() as WebFormNode).WebForm_Generator == WebFormGenerators_Enum.LanviRaGXDV)
            {

                if (IsControlInfo(LanviRaControlType_Enum.CHECKBOX))
                {
                    sb.AppendLine(Variable + ".Visible = False");
                }
                else
                {
                    sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
                }

            }
            else
            {
                // Every other generator or parent hides the variable control directly.
                sb.AppendLine(Variable + ".Visible = False");
            }


        }
        private bool ContextHelpIsInitializedInLoadEvent()
        {
            // A free-style section counts only when no grid-columns ancestor exists. The result is
            // true if either kind of ancestor is present: grid columns only gives true, free-style
            // only gives true, and neither gives false.
            bool contextHelpInFreestyleSection = IsInsideParentType<FreeStyleSectionNode>() && !IsInsideParentType<GridColumnsNode>();
            return  (IsInsideParentType<GridColumnsNode>()  ||contextHelpInFreestyleSection);
        }
        /// <summary>
        /// Appends the contextual help initialization code.
        /// </summary>
        internal void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            // Hidden nodes, or nodes without a help value, write nothing.
            if (Visible && ContextualHelpValue != null)
            {
                // Assumes some ancestor is a WebFormNode; its generator picks the help style.
                WebFormGenerators_Enum currentWebComponentGenerator = (GetParentByType<WebFormNode>() as WebFormNode).WebForm_Generator;

                if (currentWebComponentGenerator == WebFormGenerators_Enum.LanviRaGXDV)
                {
                    if (GetParent() is GridColumnsNode)
                    {
                        // In a grid column, the title is set to format 3 and built as HTML. The
                        // description floats left, and a help div follows whose title attribute
                        // holds the help value, encoded at run time by
                        // LanviRaEncodeForHtmlAttribute.
                        sb.AppendLine(Variable + ".TitleFormat = 3");
                        sb.AppendLine(Variable + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div><div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");  
                    }
                    else
                    {
                        // Outside a grid, the help value becomes the tooltip of the node's
                        // context-help image control.
                        sb.AppendLine(ContextualHelpImage + ".TooltipText = " + ContextualHelpValue);
                    }
                }
                else if (!ContextHelpIsInitializedInLoadEvent() && currentWebComponentGenerator == WebFormGenerators_Enum.LanviRaAbstract)
                {
                    // For the Abstract generator, the cases where
                    // ContextHelpIsInitializedInLoadEvent is true are skipped here. The help item
                    // is then written on this initialization path only for the remaining cases.
                    AppendContextHelpUserControlLoadCode(sb);
                }
            }

        } // AppendContextualHelpInitializationCode()

        /// <summary>
        /// Appends the ContextHelp UserControl load code.
        /// </summary>
        /// <param name="sb">The code generator.</param>
        private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
        {
            WebFormNode webcomponentNode = GetParentByType<WebFormNode>() as WebFormNode;
            // The web form's property names the controls-list item variable. The emitted lines
            // create that item, attach it to this control, set its position and HTML, and add it
            // to the web form's controls list.
            string ControlsListItemId = (string)webcomponentNode.ContextualHelpControlsListItem;

            // Example: with an item id of HelpItem, this emits "&HelpItem = new
            // K2BControlsList.ControlsListItem()".
            sb.AppendLine("&" + ControlsListItemId + " = new K2BControlsList.ControlsListItem()");
            sb.AppendLine("&" + ControlsListItemId + ".AttachedControl = " + Variable + ".InternalName");

            // Dynamic and check box controls show the help above the control
            if (IsDynamicControlInfo || IsControlInfo(LanviRaControlType_Enum.CHECKBOX))
            {
                sb.AppendLine("&" + ControlsListItemId + ".Position = \"up\"");
            }

            sb.AppendLine("&" + ControlsListItemId + ".Html = " + ContextualHelpValue);
            sb.AppendLine("&" + webcomponentNode.ContextualHelpControlsList + ".Add(&" + ControlsListItemId + ")");
        } // AppendControlHelpUserControlLoadCode()
  
        /// <summary>
        /// Determines whether this instance is dynamic control info.
        /// </summary>
        /// <returns>A value indicating whether the node's control loads its values dynamically.</returns>
        internal bool IsDynamicControlInfo
        {
            // Combo boxes and checkboxed controls always count as dynamic. Boolean controls count
            // only when their input type says dynamic; every other control type returns false.
            get
            {
                if (this.IsControlInfo(LanviRaControlType_Enum.COMBOBOX))
                {
                    return true;
                }
                if (this.IsControlInfo(LanviRaControlType_Enum.CHECKBOXED))
                {
                    return true;
                }
                if (this.IsControlInfo(LanviRaControlType_Enum.BOOLEAN))
                {
                    ControlInfoNode controlInfo;
                    controlInfo = GetChildByType<ControlInfoNode>();
                    // A child ControlInfoNode's InputType takes precedence over the SDT item's
                    // type.
                    if (controlInfo != null)
                    {
                        return (controlInfo.InputType == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Dynamic);
                    }

                    // Without a ControlInfoNode, the SDT item is looked up by FieldSpecifier. Its
                    // type object's InputType property is then compared with 1.
                    SDTItem sourceDataItem = GetSDTFromReference(SDT).Items.GetBySpecifier(FieldSpecifier);
                    return ((PropertiesObject)KBObject.Get(this.Model, sourceDataItem.Type)).GetPropertyValue<int>("InputType") == 1;
                }
                return false;
            }
        } //IsDynamicControlInfo


        /// <summary>
        /// Determines whether the data item info is of the specified type.
        /// </summary>
        /// <returns>A value indicating whether the information is of the specified type.</returns>
        internal bool IsControlInfo(LanviRaControlType_Enum controlType)
        {
            // A child ControlInfoNode, when present, decides the answer alone.
            ControlInfoNode controlInfo;
            controlInfo = GetChildByType<ControlInfoNode>();
            if (controlInfo == null)
            {
                // The SDT item is found by FieldSpecifier. A missing item gives false rather than
                // an error.
                SDTItem attItem = GetSDTFromReference(SDT).Items.GetBySpecifier(FieldSpecifier);
                if (attItem == null)
                {
                    return false;
                }

                // The item's Type is resolved in the model to the object that defines its control
                // type.
                KBObject att = (KBObject)KBObject.Get(this.Model, attItem.Type);

                if (att is Jalnora.Genexus.Common.Objects.Attribute)
                {
                    // Attributes and domains both keep ControlType as an int property, which is
                    // compared with the enum's integer value.
                    return (att as Jalnora.Genexus.Common.Objects.Attribute).GetPropertyValue<int>("ControlType") == (int)controlType;
                }
                else if (att is Domain)
                {
                    return (att as Domain).GetPropertyValue<int>("ControlType") == (int)controlType;
                }
            }
            else
            {
                return controlInfo.ControlType == controlType;
            }

            // A type object that is neither an attribute nor a domain falls through to false.
            return false;
        } //IsControlInfo


        #endregion


	#endregion
	}
}
