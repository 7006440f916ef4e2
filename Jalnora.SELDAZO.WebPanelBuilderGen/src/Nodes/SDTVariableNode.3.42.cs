/*
 * Works out which SDT structure an SDT variable node is bound to by walking up the designer tree
 * through layout, grid and attribute ancestors, and writes generated event source lines into a
 * StringBuilder. GetVariableSDT and GetParentSDTAndLevel climb parent by parent and stop at the
 * first ancestor that carries an SDT or field reference. The Append methods reach the owning
 * WebFormNode four levels up and branch on its ContextHelpType: VariableLoad sets tooltip or
 * column title properties directly, while WebUserControl builds a controls list item.
 * IsControlInfo and IsDynamicControlInfo read the control type from a child ControlInfoNode when
 * there is one, otherwise from the attribute or domain behind the SDT item.
 */
using System;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Expressions.SDT;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Text;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Description;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Artech.Common.Helpers.Structure;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Descriptor;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Constants;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Represents the SDT variable to which the GridSDT or FreeStyleGrid is bound
	/// </summary>
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof (LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("ContextHelpImage", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("TableContainer", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
		{
	#region
	// The search starts at the parent rather than at this node. A missing parent raises a designer
	// exception that names the Field.
	public string GetVariableSDT()
	{
		BaseDesignerNode parent = Parent;
		if(parent == null)
			throw new WebPanelDesignerException(string.Format(Messages.Exception_ParentCannotBeNull, Field));
		
		return GetVariableSDT(parent);
	}
		
	// Recursive upward walk. A LayoutContentNode with a Field hands off to its own GetVariableSDT,
	// starting at its parent. A BaseGridNode with an SDT yields its GridSDTStructureRef. An
	// AttributesNode with a FieldRef yields its parent structure ref. Without those values, each
	// of the three types defers to its own parent. For example, Variable → AttributesNode (no
	// FieldRef) → BaseGridNode (SDT set) returns the grid's GridSDTStructureRef.
	public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
	{
		if(baseDesignerNode is LayoutContentNode) 
		{
			LayoutContentNode layoutContent = baseDesignerNode as LayoutContentNode;

			if (layoutContent.Field != null)
				return layoutContent.GetVariableSDT(layoutContent.Parent);

			else
				return GetVariableSDT(baseDesignerNode.Parent);
		}
		else if(baseDesignerNode is BaseGridNode) 
		{
			BaseGridNode baseGridnode = baseDesignerNode as BaseGridNode;

			if (baseGridnode.SDT != null)
				return baseGridnode.GridSDTStructureRef; 
			
			else
				return GetVariableSDT(baseDesignerNode.Parent);
		}
		else if(baseDesignerNode is AttributesNode) 
		{
			AttributesNode attributesNode = baseDesignerNode as AttributesNode;

			if (attributesNode.FieldRef != null) 
				return attributesNode.GetParentSDTStructureRef();

			else
			{
				return GetVariableSDT(baseDesignerNode.Parent);
			}
		}
		
		// Reached for any other node type and for null, because a null node matches none of the
		// type tests. Running past the top of the tree therefore gives an empty string rather than
		// an exception.
		return string.Empty;
	}

	/// <summary>
	/// Gets the SDT declared in the grid or SDT definition in an upper level, so that a filter may be applied for the child column section variable. 
	/// </summary>
	/// <param name="levelSDT">SDT xml representation in case the structure reference is at the GridSDT or SDTGridSection</param>
	/// <returns>The KBObjectReference to the parent KB SDT</returns>
	internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
	{
		// An out parameter must be assigned on every path, including the final null return.
		levelSDT = string.Empty;
		if(node.Parent != null)
		{
			// A column variable's grid sits two levels up, above the columns node. GridSDT takes
			// precedence over SectionSDT. When neither is set, control falls through to the null
			// return without searching higher.
			if(node.Parent is GridColumnsNode)
			{
				BaseGridNode gridNode;
				gridNode = node.Parent.Parent as BaseGridNode;
				
				if(!AssertionHelper.IsNull(gridNode.GridSDT))
				{
					levelSDT = gridNode.GridSDTStructureRef;
					return gridNode.GridSDT;
				}
				else if(!AssertionHelper.IsNull(gridNode.SectionSDT))
				{
					levelSDT = gridNode.SectionSDTStructureRef;
					return gridNode.SectionSDT;
				}
			}
			else if(node.Parent is AttributesNode)
			{
				// Same precedence as the grid case: GridSDT with its structure ref first, then
				// SectionSDT with its own.
				AttributesNode attributeNode;
				attributeNode = node.Parent as AttributesNode;
				if(!AssertionHelper.IsNull(attributeNode.GridSDT))
				{
					levelSDT = attributeNode.GridSDTStructureRef;
					return attributeNode.GridSDT;
				}
				else if(!AssertionHelper.IsNull(attributeNode.SectionSDT))
				{
					levelSDT = attributeNode.SectionSDTStructureRef;
					return attributeNode.SectionSDT;
				}
			}
			else if(!(node.Parent is LayoutContentNode || node.Parent.Parent is FreeStyleSectionNode))
			{
				return GetParentSDTAndLevel(node.Parent, out levelSDT);
			}
			else
			{
				levelSDT = string.Empty;
				if(node.Parent is LayoutContentNode)
				{
					LayoutContentNode layoutContentNode;
					layoutContentNode = node.Parent as LayoutContentNode;
					// A layout content field reference names the SDT directly, so levelSDT stays
					// empty.
					if(layoutContentNode.Field != null)
						return layoutContentNode.FieldRef;
				}
				else
				{
					BaseGridNode gridNode;
					// In a free-style section the grid is three levels above this node: parent,
					// then section, then grid.
					gridNode = node.Parent.Parent.Parent as BaseGridNode;
					if(gridNode != null)
					{
						if(!AssertionHelper.IsNull(gridNode.GridSDT))
						{
							levelSDT = gridNode.GridSDTStructureRef;
							return gridNode.GridSDT;
						}
						else if(!AssertionHelper.IsNull(gridNode.SectionSDT))
						{
							levelSDT = gridNode.SectionSDTStructureRef;
							return gridNode.SectionSDT;
						}
					}
				}
			}
		}
		else
		{
			levelSDT = string.Empty;
		}

		// Null tells the caller that no SDT was found in the ancestors checked.
		return null;
	}
	#endregion

	#region IWebFormGenerator members
	/// <summary>
	/// Generates the control load that should go inside the Control_Load in the web form
	/// LanviRa_DMLLoadPlugin method
	/// </summary>
	/// <param name="grid_type">Grid type because the processing is different for a CoolGrid than traditional GridControl</param>
	/// <param name="sb">Where the text is going to be generated</param>
	/// <param name="gridNode">The grid node we are generating</param>
	public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
	{
		// Contextual help is the only setup emitted into the load event here.
		AppendContextualHelpLoadEventInitializationCode(sb);
	}

	private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
	{
		WebFormNode webFormNode = (Parent.Parent.Parent.Parent as WebFormNode);
		// Only WebUserControl help is written from the load event. VariableLoad help is written by
		// AppendContextualHelpInitializationCode instead.
		if(string.IsNullOrEmpty(this.ContextualHelpValue) || webFormNode.ContextHelpType != WebFormGenerators_Enum.WebUserControl)
			return;

		AppendContextHelpUserControlLoadCode(sb);
	}

	/// <summary>
	/// Generates the control load that should go inside the Control_Load in the web form
	/// LanviRa_VarInitialization method
	/// </summary>
	/// <param name="sb">Where the text is going to be generated</param>
	internal void AppendInitializationCode(StringBuilder sb)
	{
		// Visibility lines come before help lines in the generated initialization code.
		AppendVisibilityInitializationCode(sb);
		AppendContextualHelpInitializationCode(sb);
	}

	private void AppendVisibilityInitializationCode(StringBuilder sb)
	{
		// Only hidden variables produce a line here, and variables that are direct children of a
		// GridColumnsNode are skipped.
		if(this.Visible == false && !(this.Parent is GridColumnsNode))
		{
			// In VariableLoad mode, a variable marked VisibleAtRuntime hides only its own control;
			// otherwise the whole table container is hidden. Other help types always hide the
			// variable control.
			if(((WebFormNode)(this.Parent.Parent.Parent.Parent)).ContextHelpType == WebFormGenerators_Enum.VariableLoad)
			{
				if(VisibleAtRuntime == true)
					sb.AppendLine(Variable.ControlName + ".Visible = False");
				else
					sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
			}
			else
				sb.AppendLine(Variable.ControlName + ".Visible = False");
		}
	}

	private bool ContextHelpIsInitializedInLoadEvent()
	{
		// True for variables anywhere below a grid columns node or a free-style section. Their
		// WebUserControl help item is emitted only through AppendLoadEventInitializationCode.
		return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
	}

	internal void AppendContextualHelpInitializationCode(StringBuilder sb)
	{
		// Nothing is emitted when there is no help value or when the variable is hidden.
		if(string.IsNullOrEmpty(this.ContextualHelpValue) || this.Visible == false)
			return;
	
		WebFormGenerators_Enum generatorForControls;
		generatorForControls = ((WebFormNode)(this.Parent.Parent.Parent.Parent)).ContextHelpType;
		if(generatorForControls == WebFormGenerators_Enum.VariableLoad)
		{
			// Outside grid columns the help text becomes the help image's tooltip. Inside columns
			// there is no image, so TitleFormat 3 is set and the column title is built as HTML.
			// The title holds the description in one div and a help div whose title attribute is
			// the help value, encoded at runtime by LanviRaEncodeForHtmlAttribute.Udp.
			if(!(this.Parent is GridColumnsNode))
				sb.AppendLine(ContextHelpImage.ControlName + ".TooltipText = " + this.ContextualHelpValue);
			else
			{
				sb.AppendLine(Variable.ControlName + ".TitleFormat = 3");
				sb.AppendLine(Variable.ControlName + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + this.Description + 
					"</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + 
					ContextualHelpValue + ") + '\"/>'");
			}
		}
		else
		{
			// Variables inside grid columns or free-style sections are skipped here, because their
			// item comes from the load-event path.
			if (ContextHelpIsInitializedInLoadEvent())
				return;

			if(generatorForControls == WebFormGenerators_Enum.WebUserControl)
				AppendContextHelpUserControlLoadCode(sb);
		}
	}

	// With item variable Item and list List, this writes "&Item = new
	// SELDAZOControlsList.ControlsListItem()", then sets AttachedControl to the variable control's
	// InternalName. Html is set only for dynamic control types, and Position is set to "up". The
	// last line is "&List.Add(&Item)". The same item variable name is reused on every call, so a
	// fresh instance is created before its fields are set.
	private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
	{
		string controlsListItemName;
		WebFormNode parent;
		parent = (WebFormNode)(Parent.Parent.Parent.Parent);
		controlsListItemName = parent.ContextualHelpControlsListItem;
		sb.AppendLine("&" + controlsListItemName + " = new SELDAZOControlsList.ControlsListItem()"); 

		sb.AppendLine("&" + controlsListItemName + ".AttachedControl = " + Variable.ControlName + ".InternalName");
		if(IsDynamicControlInfo)
			sb.AppendLine("&" + controlsListItemName + ".Html = " + ContextualHelpValue);
		sb.AppendLine("&" + controlsListItemName + ".Position = \"up\"");

		sb.AppendLine("&" + parent.ContextualHelpControlsList + ".Add(&" + controlsListItemName + ")");
	}

	// True for InlineCombo, Checkbox, Icon and DataSelector. For Edit it is true only when the
	// input type is Descriptions, read from the child ControlInfoNode's ViewAsHtml or, without
	// one, from the InputType property in the KB. False for every other control type, and for Edit
	// when the SDT item has no ItemObject.
	internal bool IsDynamicControlInfo
	{
		get
		{
			ControlInfoNode controlInfo;

			if(IsControlInfo(LanviRaControlType_Enum.InlineCombo))
				return true;
			else if(IsControlInfo(LanviRaControlType_Enum.Edit))
			{
				controlInfo = GetChildByType<ControlInfoNode>();
				if (controlInfo != null)
					return controlInfo.ViewAsHtml == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
				else
				{
					//Go to KB
					Jalnora.Genexus.Common.Parts.SDT.SDTItem selectedSDTItem = GetSDTFromReference(SDT).GetItemByFieldSpecifier(FieldSpecifier);
					if (selectedSDTItem.ItemObject != null)
					{
						Jalnora.Architecture.Common.Objects.KBObject item = WebFormScriptHelper.GetReferencedAttributeOrDomain(this.KBModel, selectedSDTItem);
						// InputType is read as a raw int from the property bag, so it is compared
						// with the enum's int value.
						return ((PropertiesObject)item).GetPropertyValue<int>("InputType") == (int)Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
					}
				}
			}
			else if(IsControlInfo(LanviRaControlType_Enum.Checkbox) || IsControlInfo(LanviRaControlType_Enum.Icon) || IsControlInfo(LanviRaControlType_Enum.DataSelector))
				return true;

			return false;
		}
	}

	// A child ControlInfoNode's DisplayAsControl takes precedence. Otherwise the SDT item is found
	// by FieldSpecifier, and its attribute or domain ControlType property is compared as an int.
	// The result is false when the item has no underlying object or that object is neither an
	// attribute nor a domain.
	internal bool IsControlInfo(LanviRaControlType_Enum controlType)
	{
		ControlInfoNode controlInfo;
		if((controlInfo = GetChildByType<ControlInfoNode>()) != null)
		{
			return controlInfo.DisplayAsControl == controlType;
		}
		else
		{
			//Go to KB
			Jalnora.Genexus.Common.Parts.SDT.SDTItem selectedSDTItem = GetSDTFromReference(SDT).GetItemByFieldSpecifier(FieldSpecifier);
			if (selectedSDTItem.ItemObject != null)
			{
				Jalnora.Architecture.Common.Objects.KBObject item = WebFormScriptHelper.GetReferencedAttributeOrDomain(this.KBModel, selectedSDTItem);
				if (item is Jalnora.Genexus.Common.Objects.Attribute)
					return ((PropertiesObject)item as Jalnora.Genexus.Common.Objects.Attribute).GetPropertyValue<int>("ControlType") == (int)controlType;

				if (item is Jalnora.Genexus.Common.Objects.Domain)
					return ((PropertiesObject)item as Jalnora.Genexus.Common.Objects.Domain).GetPropertyValue<int>("ControlType") == (int)controlType;
			}
		}
		return false;
	}
	#endregion
	}
}
