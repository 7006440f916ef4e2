/*
 * Works out which SDT, and which level inside it, a variable node belongs to by climbing the
 * designer tree through its parents. It also writes lines of generated source into a StringBuilder
 * that hide the node and attach its contextual help. AppendInitializationCode writes the
 * visibility line first and then the help line. AppendLoadEventInitializationCode writes the help
 * for the WC generator during the load event. IsControlInfo and IsDynamicControlInfo decide the
 * control kind, first from a ControlInfoNode child and otherwise from the attribute or domain that
 * the SDT field points to.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
   
	// Each ControlDef and VariableDef pairs a key with a name pattern containing {InternalName}.
	// The keys "Variable" and "ContextHelpImage" are the strings passed to GetControlName further
	// down.
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Hidden, "IsVisibleSDTVar_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(global::LanviRa.Resources.Icons)
		, InternalNameVisible = false
		, InternalNameDescription = "Name"
		, CaptionProperties = "SDT:Field"
		)] 
	[ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "Table_Container_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Hidden, "S_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_LeftText", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Hidden, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "SDTVar_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "TextBlock_var_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Hidden, "GridKey_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "RunTimeSelector_TextBlock_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	
	{ 	
		
			
			[MethodImpl(MethodImplOptions.NoInlining)]
	public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
	{
		// A grid that carries its own SDT answers directly, and one without an SDT defers to its
		// parent. A null argument matches none of the three patterns and falls through to the
		// empty result.
		if ( baseDesignerNode is BaseGridNode gridNode )
		{
			if (gridNode.HasGridSDT())
				return gridNode.GetGridSDT();
			return GetVariableSDT(gridNode.Parent);
		}
		else if(baseDesignerNode is AttributesNode attributesNode)
		{
			// An empty TypeSDTLevel means the attributes node's own TypeSDT is the answer. A
			// non-empty level sends the search one level further up.
			if (String.IsNullOrEmpty(attributesNode.TypeSDTLevel))
				return attributesNode.TypeSDT ;
			return GetVariableSDT(attributesNode.Parent);
		}
		else if(baseDesignerNode is LayoutContentNode layoutContentNode)
			if (layoutContentNode.GetAuxiliarProcedure() != null)
				return layoutContentNode.CheckboxGridSDT;
			else
				return GetVariableSDT(layoutContentNode.Parent);
				
		// Any other node type stops the search here with an empty string rather than climbing
		// further.
		return String.Empty;
	}
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
	internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
	{
		// The root has no owning SDT, so the result is null with an empty level.
		if (node.Parent == null)
		{
			levelSDT = string.Empty;
			return null;
		}
		
		// For a grid column the grid is the grandparent, because the column sits under a
		// GridColumnsNode.
		if (node.Parent is GridColumnsNode)
		{
			BaseGridNode columnsGrid = node.Parent.Parent as BaseGridNode;
			levelSDT = columnsGrid.GetGridSDTLevel();
			return columnsGrid.GetGridSDTReference();
		}

		if (node.Parent is AttributesNode)
		{
			AttributesNode attributes = node.Parent as AttributesNode;
			// An attributes node that declares its own SDT reference wins over any grid above it.
			if (attributes.TypeSDTReference != null)
			{
				levelSDT = attributes.TypeSDTLevel;
				return attributes.TypeSDTReference;
			}
			
			// For a free-style section the grid is three levels above the node.
			if (node.Parent.Parent is FreeStyleSectionNode)
			{
				BaseGridNode freeStyleGrid = node.Parent.Parent.Parent as BaseGridNode;
				levelSDT = freeStyleGrid.GetGridSDTLevel();
				return freeStyleGrid.GetGridSDTReference();
			}
			
			if (node.Parent.Parent is LayoutContentNode)
			{
				LayoutContentNode layout = node.Parent.Parent as LayoutContentNode;
				// A layout without an auxiliar procedure takes its SDT from the enclosing grid.
				// With one, the procedure reference is returned and the level is empty.
				if (layout.GetAuxiliarProcedure() == null)
				{
					BaseGridNode layoutGrid = node.Parent.Parent.Parent as BaseGridNode;
					levelSDT = layoutGrid.GetGridSDTLevel();
					return layoutGrid.GetGridSDTReference();
				}
				levelSDT = string.Empty;
				return layout.GetAuxiliarProcedure();
			}
			
			return GetParentSDTAndLevel(node.Parent, out levelSDT);
		}
		
		// Parents of any other type are skipped, and the search continues from the grandparent.
		return GetParentSDTAndLevel(node.Parent, out levelSDT);
	}

			
			[MethodImpl(MethodImplOptions.NoInlining)]
	public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
	{ 
		// Only contextual help is written during the load event; the grid type and grid arguments
		// do not change the output.
		AppendContextualHelpLoadEventInitializationCode(sb);
	}
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
	private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
	{
		// Emits code only when help text exists and the form uses the WC generator.
		if (!string.IsNullOrEmpty(ContextualHelpValue) 
			&& (this.FindWebForm() as WebFormNode).GetWebFormGenerator() == WebFormGenerators_Enum.WC)
			AppendContextHelpUserControlLoadCode(sb);
	}


		
		[MethodImpl(MethodImplOptions.NoInlining)]
	internal void AppendInitializationCode(StringBuilder sb)
	{
		// Order matters for reading the output: the visibility line comes before the help line.
		AppendVisibilityInitializationCode(sb);
		AppendContextualHelpInitializationCode(sb);
	}
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
	private void AppendVisibilityInitializationCode(StringBuilder sb)
	{
		// A visible node needs no line, and a grid column's visibility is not handled here.
		if (Visible)
			return;

		if (this.Parent is GridColumnsNode)
			return;

		// With the Default generator a node outside a grid hides its whole table container, while
		// a node inside a grid hides only its variable control.
		if ((this.FindWebForm() as WebFormNode).GetWebFormGenerator() == WebFormGenerators_Enum.Default)
		{
			if (IsInsideGrid)
				sb.AppendLine(this.GetControlName("Variable") + ".Visible = False");
			else
				sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
		}
		else
			sb.AppendLine(this.GetControlName("Variable") + ".Visible = False");
	}
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
	private bool ContextHelpIsInitializedInLoadEvent()
	{
		// For nodes in grid columns or free-style sections, AppendContextualHelpInitializationCode
		// returns early, and the load-event path supplies the help for the WC generator.
		return (IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>());
	}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
	internal void AppendContextualHelpInitializationCode(StringBuilder sb)
	{
		// Nothing is written when there is no help text or when the node is hidden.
		if (string.IsNullOrEmpty(ContextualHelpValue))
			return;
		
		if (!Visible)
			return;
		
		WebFormGenerators_Enum webFormGenerator = (this.FindWebForm() as WebFormNode).GetWebFormGenerator();
		
		if (webFormGenerator == WebFormGenerators_Enum.Default)
		{
			// Outside a grid column, the Default generator puts the help in the image's tooltip.
			// Inside a column, it goes into the variable's title as HTML.
			if (!(this.Parent is GridColumnsNode))
			{
				sb.AppendLine(this.GetControlName("ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
				return;
			}
			sb.AppendLine(this.GetControlName("Variable") + ".TitleFormat = 3");//Html Mode
			// The title is HTML because TitleFormat is set to 3 on the previous line; the help
			// text is passed through LanviRaEncodeForHtmlAttribute so it can sit inside the title
			// attribute without breaking the markup.
			sb.AppendLine(this.GetControlName("Variable") + @".Title = '<div class=""LanviRaSection_FloatLeft"">" + this.Description + @"</div><div class=""K2BContextHelp"" title=""' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + @") + '""/>'" );
			return;
		}
		
		if (ContextHelpIsInitializedInLoadEvent())
			return;
	
		// For generators other than Default and WC, no help code is written.
		if (webFormGenerator == WebFormGenerators_Enum.WC)
			AppendContextHelpUserControlLoadCode(sb);
	}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
	private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
	{
		WebFormNode wfNode = ((this.FindWebForm()) as WebFormNode);
		string contextHelpCLIVarName;
		contextHelpCLIVarName = wfNode.GetVariableName("ContextualHelpControlsListItem");

		// The item variable name comes from the web form, so every node reuses one variable. It is
		// re-created with new before each add, so each control gets its own list entry.
		sb.AppendLine("&" + contextHelpCLIVarName + " = new K2BControlsList.ControlsListItem()");
		sb.AppendLine("&" + contextHelpCLIVarName + ".AttachedControl = " + this.GetControlName("Variable") + ".InternalName");
		
		// Dynamic controls and combo boxes get the help positioned "up".
		if (IsDynamicControlInfo || IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.ComboBox))
		{
			sb.AppendLine("&" + contextHelpCLIVarName + ".Position = \"up\"");
		}
		
		sb.AppendLine("&" + contextHelpCLIVarName + ".Html = " + ContextualHelpValue);
		
		sb.AppendLine("&" + wfNode.GetVariableName("ContextualHelpControlsList") + ".Add(&" + contextHelpCLIVarName + ")");
	}
					
		
		[MethodImpl(MethodImplOptions.NoInlining)]
	internal bool IsControlInfo(ControlInfoNode.LanviRaControlType_Enum controlType)
	{			
		// A ControlInfoNode child decides the control type. Only when it is absent does the SDT
		// field's target decide.
		ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
		if (controlInfoNode != null)
			return controlType == controlInfoNode.ControlType;
			
		// A field that is missing or has no target yields false.
		SDTItem field = (SDTItem)GetSDTFromReference(this.SDT).GetItemOrNull(this.FieldSpecifier);
		if (field == null || field.GetSDTTarget() == null)
			return false;
    		
		// Only attributes and domains carry a ControlType to compare, as an int against the enum
		// value; any other target kind yields false.
		KBObject target = KBObject.Get(this.Model, field.GetSDTTarget());
	    if (target is Jalnora.Genexus.Common.Objects.Attribute) 
		    return (target as Jalnora.Genexus.Common.Objects.Attribute).GetPropertyValue<int>("ControlType") == (int)controlType;
		else if (target is Domain) 
		    return (target as Domain).GetPropertyValue<int>("ControlType") == (int)controlType;
	    else 
		    return false;
	}

		
	internal bool IsDynamicControlInfo
	{ 
		[MethodImpl(MethodImplOptions.NoInlining)]
		get {
			// The control counts as dynamic when it is a dynamic list box or dynamic combo box, or
			// an Edit whose input type is Descriptions.
			if(IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.DynamicListBox))
				return true;
			if(IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.DynamicComboBox))
				return true;
			if (IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.Edit))
			{
				ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
				if(controlInfoNode != null){
					return controlInfoNode.InputType == ATT.InputType_Enum.Descriptions;
				}else{
					// This branch runs only after IsControlInfo(Edit) returned true without a
					// ControlInfoNode. That required the field and its target to exist and the
					// target to be an attribute or domain.
					SDTItem field = (SDTItem)GetSDTFromReference(this.SDT).GetItemOrNull(this.FieldSpecifier);
					if(KBObject.Get(this.Model, field.GetSDTTarget()).GetPropertyValue<int>("InputType") == (int)ATT.InputType_Enum.Descriptions)
					    return true;
				}
			}
		    return false;
	    }
	}
	}
}
