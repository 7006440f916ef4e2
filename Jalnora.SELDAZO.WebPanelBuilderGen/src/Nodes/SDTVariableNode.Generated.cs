/*
 * Defines the designer node for a variable typed by an SDT or one of its items, and emits lines of
 * generated source into a StringBuilder for a web form. The class attributes declare the controls,
 * variables, methods and icons the node owns, with name templates built around the {InternalName}
 * placeholder. GetParentSDTAndLevel walks up the node tree to find which SDT and level the field
 * belongs to. The initialization methods choose between two code shapes through
 * UseNewUserControlsApproach and emit visibility, contextual help and control-info setup.
 * IsControlInfo and IsDynamicControlInfo read the control type from a child ControlInfoNode when
 * one exists, and otherwise from the attribute or domain that the SDT item refers to.
 */
using Artech.Architecture.Common;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Framework;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.EditorOptions;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.EditorOptions.Handlers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required", InternalNameVisible = false, InternalNameDescription = "Name")]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NeverVisible, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NeverVisible, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NeverVisible, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NeverVisible, "Table_Container_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NeverVisible, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NeverVisible, "{InternalName}_var_LeftText", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NeverVisible, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NeverVisible, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NeverVisible, "SDTVar_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NeverVisible, "{InternalName}_var_ContextHelpImage", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.NeverVisible, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.NeverVisible, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.NeverVisible, "S_{InternalName}", true)]
    [VariableDef("Iterator", VariableVisibilityType_Enum.NeverVisible, "{InternalName}_Iterator", true)]
    [VariableDef("MatchCount", VariableVisibilityType_Enum.NeverVisible, "{InternalName}_MatchCount", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.NeverVisible, "{InternalName}_SourceDPItem", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.NeverVisible, "{InternalName}_DynamicComboCategoryValue", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NeverVisible, "'{InternalName}_SetValues'", true)]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.NeverVisible, "{InternalName}_DynamicComboValues", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Function, MethodVisibilityType_Enum.NeverVisible, "&{InternalName}.CreateItem", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.NeverVisible, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.NeverVisible, "GridKey_{InternalName}", true)]
    [IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
    [IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
    {
        // Each branch assigns levelSDT before it returns. A node with no parent yields null and an
        // empty level. When the node's parent matches none of the known containers, the method
        // recurses on that parent. For example, a field inside an intermediate node under a
        // GridColumnsNode resolves on the second call, and the result is the grid two levels above
        // it.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            BaseGridNode grid;
            if (node.Parent == null)
            {
                levelSDT = string.Empty;
                return null;
            }
            if (node.Parent is GridColumnsNode)
            {
                grid = node.Parent.Parent as BaseGridNode;
                levelSDT = (string)grid.Level;
                return grid.GridSDT;
            }
            if (node.Parent is AttributesNode)
            {
                AttributesNode attributesNode = node.Parent as AttributesNode;
                // A LevelSDT set on the AttributesNode takes priority over the
                // FreeStyleSectionNode and LayoutContentNode cases below. Its level is taken from
                // GridGroupParentLevel rather than from a grid.
                if (attributesNode.LevelSDT != null)
                {
                    levelSDT = (string)attributesNode.GridGroupParentLevel;
                    return attributesNode.LevelSDT;
                }
                if (node.Parent.Parent is FreeStyleSectionNode)
                {
                    grid = node.Parent.Parent.Parent as BaseGridNode;
                    levelSDT = (string)grid.Level;
                    return grid.GridSDT;
                }
                if (node.Parent.Parent is LayoutContentNode)
                {
                    LayoutContentNode layoutContentNode = node.Parent.Parent as LayoutContentNode;
                    // LoadFromSDT is returned with an empty level. The enclosing grid is used only
                    // when LoadFromSDT is not set.
                    if (layoutContentNode.LoadFromSDT != null)
                    {
                        levelSDT = string.Empty;
                        return layoutContentNode.LoadFromSDT;
                    }
                    grid = node.Parent.Parent.Parent as BaseGridNode;
                    levelSDT = (string)grid.Level;
                    return grid.GridSDT;
                }
            }
            
            // The recursive call inspects the parent's parent. Climbing continues until a
            // recognized container or the root is reached.
            return GetParentSDTAndLevel(node.Parent, out levelSDT);
        }

        // grid_type and gridNode do not affect the output. The load event receives only the
        // contextual-help list entry, under the conditions checked in the next method.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            AppendContextualHelpLoadEventInitializationCode(sb);
        }

        // Code is emitted only when all three conditions hold: the node is outside a grid,
        // ContextualHelpValue is not the literal '' text, and the grandparent WebFormNode uses the
        // UserControls generator.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
        {
			if (!IsInsideGrid)
			{
				if (ContextualHelpValue != "''")
				{
					if ((Parent.Parent as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.UserControls)
					{
                        AppendContextHelpUserControlLoadCode(sb);
					}
				}
			}

		}


        // Grid-contained nodes get no code here. Both branches emit visibility first and
        // contextual help second. The third step is control-info setup under the new user-controls
        // approach and required-marker setup under the old one.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendInitializationCode(StringBuilder sb)
        {
			if (!IsInsideGrid)
			{
                if (UseNewUserControlsApproach)
                {
			        AppendVisibilityInitializationCode(sb);
			        AppendContextualHelpInitializationCode(sb);
                    AppendControlInfoInitialization(sb);
                }
                else
                {
			        AppendVisibilityInitializationCode(sb);
			        AppendContextualHelpInitializationCode(sb);
			        AppendRequiredInitializationCode(sb);
                }
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            // Only the first matching branch runs. Merged columns emit nothing at all.
            if (_parent is GridColumnsNode && (_parent as GridColumnsNode).IsMergedColumnsNode)
            {
                //Merged Columns Don't need this initializationCode
                return;
            }
            if (_parent.Parent.Parent is WebFormNode && (_parent.Parent.Parent as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebPanel)
            {
                // In WebPanel forms the table container is hidden whatever the value of Visible,
                // because Visible is not consulted on this branch.
                AppendLine(sb, GetTableContainerControlName() + ".Visible = False");
            }
            else if (this.Parent != null && this.Parent.Parent != null && this.Parent.Parent is FreeStyleSectionNode)
            {
                //For FreeStyle Forms only the variable has Visible = False
                AppendLine(sb, GetControlName("Variable") + ".Visible = False");
            }
            else if (Visible == false)
            {
                // For every other layout, the whole container is hidden only when the node itself
                // is marked not visible.
                AppendLine(sb, GetTableContainerControlName() + ".Visible = False");
            }
        }

        // True under either container type. AppendContextualHelpInitializationCode uses this
        // result to skip its user-controls help entry for such nodes.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ContextHelpIsInitializedInLoadEvent()
        {
            return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
        }

        // The branches depend on the approach, the form generator and Visible. Under the new
        // approach, a node not placed under grid columns and marked invisible produces no help
        // code.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
			if (UseNewUserControlsApproach)
			{
			    if (Parent.Parent is GridColumnsNode)
			    {
			    	// The description is fixed into the generated string at generation time. The
			    	// help value is concatenated at run time and passed through
			    	// LanviRaEncodeForHtmlAttribute.Udp before it lands in the title attribute.
			    	// TitleFormat 3 is set on the next line.
			    	AppendLine(sb, GetControlName("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");


			    	AppendLine(sb, GetControlName("Variable") + ".TitleFormat = 3");
			        return;
			    }
				if (Visible)
				{
			        WebFormGenerators_Enum gen = (this.Parent.Parent as WebFormNode).WebFormGenerator;
			        if (gen != WebFormGenerators_Enum.WebPanel)
			        {
			            // Generators other than WebPanel skip empty help and help that belongs to
			            // grid-column or free-style containers. WebPanel forms take the else
			            // branch and get the tooltip assignment without this empty check.
			            if (string.IsNullOrEmpty(ContextualHelpValue)) return;
			            if (ContextHelpIsInitializedInLoadEvent()) return;
			        }
			        else
			        {
			            AppendLine(sb, GetControlName("ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
				        return;
			        }
			        // WebPanel has already returned by this point. Only UserControls forms add the
			        // list entry, and other generators emit nothing.
			        if (gen == WebFormGenerators_Enum.UserControls)
			        {
                        AppendContextHelpUserControlLoadCode(sb);
			        }
			    }
            }
            else
            {
			    // The old approach always writes the help into the Variable control's title,
			    // regardless of Visible, placement or generator.
			    AppendLine(sb, GetControlName("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");


			    AppendLine(sb, GetControlName("Variable") + ".TitleFormat = 3");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
        {
			// This guard sits inside a method whose callers have already checked that the field is
			// not in a grid. In those paths the body always runs and adds the help-list entry.
			if (!IsInsideGrid)
			{
                // Both the list variable and the item variable are names resolved on the
                // grandparent WebFormNode. The node is therefore expected to sit two levels below
                // the form.
                WebFormNode wf = this.Parent.Parent as WebFormNode;
                string controlInfo = (string)wf.GetVariableName("ContextualHelpControlsListItem");
			    if (UseNewUserControlsApproach)
			    {
		             // The new approach emits the Add first and the field assignments afterwards,
		             // and it emits no statement creating the item. The old branch below creates a
		             // fresh ControlsListItem, fills it in, and only then adds it.
		             AppendLine(sb, "&" + wf.GetVariableName("ContextualHelpControlsList") + ".Add(&" + controlInfo + ")");
	
				    // Chart graphic controls get a Position of "up" instead of the help HTML.
				    if (IsControlInfo(LanviRaControlType_Enum.ChartGraphic))
				    {
				    	AppendLine(sb, "&" + controlInfo + ".Position = \"up\"");
				    }
					else
					{
			            AppendLine(sb, "&" + controlInfo + ".Html = " + ContextualHelpValue);
					}
					
				    // AttachedControl is emitted only for dynamic control types, and it points at
				    // the run-time internal name of the Variable control.
				    if (IsDynamicControlInfo)
				    {
			       		AppendLine(sb, "&" + controlInfo + ".AttachedControl = " + GetControlName("Variable") + ".InternalName");
		            }

			    }
			    else
				{
			        AppendLine(sb, "&" + controlInfo + " = new SELDAZOControlsList.ControlsListItem()");
			        AppendLine(sb, "&" + controlInfo + ".Html = " + ContextualHelpValue);
				    if (IsDynamicControlInfo)
				    {
			       		AppendLine(sb, "&" + controlInfo + ".AttachedControl = " + GetControlName("Variable") + ".InternalName");
		            }
			        AppendLine(sb, "&" + wf.GetVariableName("ContextualHelpControlsList") + ".Add(&" + controlInfo + ")");
				}
			}
		}

        // Uses the same two sources as IsControlInfo. With a ControlInfoNode child, TextBlock,
        // ContentBlock and ImageText are dynamic, and Die is dynamic only with the Counter input
        // type. Without a child, only a Domain reference can make the result true, and only for
        // TextBlock or a Counter Die. An SDT item based on an attribute, or a ChartGraphic type,
        // yields false.
        internal bool IsDynamicControlInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get
            {
				ControlInfoNode controlInfoNode;
				if ((controlInfoNode = GetChildByType<ControlInfoNode>()) != null)
				{
					if (IsControlInfo(LanviRaControlType_Enum.TextBlock)
						|| IsControlInfo(LanviRaControlType_Enum.ContentBlock)
						|| IsControlInfo(LanviRaControlType_Enum.ImageText))
						return true;
					if (IsControlInfo(LanviRaControlType_Enum.Die))
					{
						return controlInfoNode.DieInputType == ATT.InputType_Enum.Counter;
					}
				}
				else
				{
					var sdtitem = this.GetSDTFromReference(SDT).GetSDTItem(FieldSpecifier);
					if ((KBObject)Node.Model.Repository.GetThis(sdtitem.AttributeRef) is Elderen.Common.Objects.Domain)
					{
						//SDT Item with KBObject Domain
						if (IsControlInfo(LanviRaControlType_Enum.TextBlock))
							return true;
						if (IsControlInfo(LanviRaControlType_Enum.Die))
						{
							// InputType is read from the property set that the domain's
							// GetPropertiesWithParents returns, not from the domain's own
							// properties alone.
							PropertiesObject domainProperties = (Model.Repository.GetThis(sdtitem.AttributeRef) as Elderen.Common.Objects.Domain).GetPropertiesWithParents();
							ATT.InputType_Enum inputTypeDie = domainProperties.GetPropertyValue<ATT.InputType_Enum>("InputType");
							return (inputTypeDie == ATT.InputType_Enum.Counter);
						}
					}
				}
				return false;
            }
        }
 
        // A child ControlInfoNode decides the answer on its own. Otherwise the SDT item named by
        // FieldSpecifier is resolved through its AttributeRef, and its integer ControlType
        // property is compared with the enum's numeric value. An unresolved reference, or an
        // object that is neither an attribute nor a domain, gives false.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsControlInfo(LanviRaControlType_Enum controlType)
        {
	        ControlInfoNode controlInfoNode;
            Elderen.Common.Parts.SDT.SDTItem sdtItem;
            KBObject controlInfo;
			if ((controlInfoNode = GetChildByType<ControlInfoNode>()) != null)
			{
				return controlInfoNode.ControlType == controlType;
			}
			else
			{
				sdtItem = this.GetSDTFromReference(SDT).GetSDTItem(FieldSpecifier);
	            controlInfo = Node.Model.Repository.GetThis(sdtItem.AttributeRef);
	            if (controlInfo == null)
	            {
	                return false;
	            }
				if (controlInfo is Elderen.Common.Objects.Attribute)
				{
					//Normal Attribute
					return (controlInfo as Elderen.Common.Objects.Attribute).GetPropertyValue<int>("ControlType") == (int)controlType;
				}
				if (controlInfo is Elderen.Common.Objects.Domain)
				{
					//Domain
					return (controlInfo as Elderen.Common.Objects.Domain).GetPropertyValue<int>("ControlType") == (int)controlType;
				}
			}
			return false;
        }
    }
}
