/*
 * Resolves which structured data type (SDT) and level an SDT-typed field node belongs to, and
 * writes generated event-code lines for it into StringBuilders. The resolvers (GetVariableSDT and
 * GetParentSDTAndLevel) climb the ParentReference chain until they reach a grid, attributes or
 * layout-content node that knows the SDT. The code writers read the shared Instance.Root web form
 * to learn which panel generator is active, and the output depends on it. AppendInitializationCode
 * writes the visibility lines before the contextual-help lines. For the HtmlBlock generator, help
 * for nodes inside grid columns or free-style sections is skipped there and written only on the
 * load-event path.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Services;
using Artech.Common.Properties;



using Artech.Udm.Framework;
using Artech.Udm.Framework.References;


using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;



using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using LanviRa.Resources;
using LanviRa.Utils;






using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Common.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Artech.Common.Diagnostics;





using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Artech.Udm.Framework.References;
using Artech.Common.Helpers;
using LanviRa.Resources;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Descriptors;
using Artech.Common;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common;
using Artech.Common.Helpers.Structure;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
	// Control and variable definitions keyed by a logical name, each with a name pattern built on
	// {InternalName}; the key strings must match the ones the methods below pass to
	// GetControlName, such as "Variable", "TableContainer" and "ContextHelpImage".
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
	InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RequiredTextBlock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Class, "TextBlock_var_Required_{InternalName}", 
	                      true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RunTimeSelectorTextBlock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Class, "RunTimeSelector_TextBlock_{InternalName}", 
	                      true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TableContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Class, "Table_Container_{InternalName}", 
	                      true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Label", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Class, "TextBlock_var_{InternalName}", 
	                      true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Variable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Class, "SDTVar_{InternalName}", 
	                      true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("LeftText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Class, "{InternalName}_var_LeftText", 
	                      true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ContextHelpImage", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Class, "{InternalName}_var_ContextHelpImage", 
	                      true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RightText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Class, "{InternalName}_var_RightText", 
	                      true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("RowSelectionVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PrivateVariable, "S_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("IsVisibleSDTVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PrivateVariable, "IsVisibleSDTVar_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("GridSettingsContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Class, "{InternalName}_GridSettingsContainer", 
	                      true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectionSummaryVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PrivateVariable, "SelectionSummary_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ColumnsFilterSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Class, "{InternalName}_ColumnsFilterSection", 
	                      true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridKeySDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PrivateVariable, "GridKey_{InternalName}", true)]

public partial class SDTVariableNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, INoSkip, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, IGridSDTVariableNode, IGridItem, Jalnora.SELDAZO.ObjectDesigner.Interop.IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn {
	#pragma warning disable 1591
	// True only when a GridNode ancestor exists, is a browser grid and has run-time column
	// selection; a missing grid or a non-browser grid gives false.
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private bool NeedsIsVisibleVariable()
	{
		GridNode gridNode = GetParent<GridNode>() ;
		if ( gridNode != null )
		{
			if ( gridNode.IsBrowser )
			{
				return gridNode.RunTimeColumnSelection;
			}
		}
		return false;
	}
	#pragma warning restore 1591

	#pragma warning disable 1591
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public string GetColumnFiltersSectionControlName()
	{
		return GetControlName("ColumnsFilterSection");
	}
	#pragma warning restore 1591

	#pragma warning disable 1591
	// Returning an ancestor grid is not enough: it is returned only if this node is listed in its
	// GridSDTVariables, so a field that merely sits below a grid without being registered there
	// yields null.
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public BaseGridNode GetBaseGridNodeIfInsideGrid()
	{
		BaseGridNode gridNode;
		gridNode = GetParent<BaseGridNode>() ;
		if (gridNode != null)
		{
			if ( gridNode.GridSDTVariables.Contains(this) )
			{
				return gridNode;
			}
		}
		return null;
	}
	#pragma warning restore 1591

	#pragma warning disable 1591
	// A null reference, an object that does not resolve, or an object that is not an SDT all give
	// null, so callers must check the result.
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public Artech.Genexus.Common.Objects.SDT GetSDTFromReference(Artech.Architecture.Common.Objects.KBObjectReference objref)
	{
		KBObject obj;
		if ( objref != null )
		{
			// The reference is resolved against the model of the current designer instance.
			obj = KBObject.FromKBReference(objref, Instance.Model);
			if ( obj is Artech.Genexus.Common.Objects.SDT )
			{
				return (Artech.Genexus.Common.Objects.SDT) obj;
			}
		}
		return null;
	}
	#pragma warning restore 1591

	#pragma warning disable 1591
	// Starts the SDT-variable search at the direct parent; a node with no parent throws a designer
	// exception whose message is formatted with Field.
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public string GetVariableSDT()
	{
		Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode parent = (Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode) ParentReference ;
		if (parent == null)
		{
			throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(String.Format(WebPanelException.WEBPANEL_SDT_VARIABLE_HAS_NO_AN_ITEM_REFERENCE, Field));
		}
		return GetVariableSDT(parent);
	}
	#pragma warning restore 1591

	#pragma warning disable 1591
	// Recursive search for the name of the SDT variable that feeds this field. A grid with its own
	// SDT variable answers directly, otherwise the search moves up to the grid's parent. An
	// attributes node with an empty SDTLevel is top-level and returns NameSDTVariable, otherwise
	// the search climbs. A layout-content node answers only when it has an SDT. Any other node
	// type, or a layout content without an SDT, stops the search with an empty string and does not
	// climb further.
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public string GetVariableSDT(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode baseDesignerNode)
	{
		BaseGridNode gridNode;
		AttributesNode attNode;
		LayoutContentNode layoutContentNode;
		if ( baseDesignerNode is BaseGridNode )
		{
			gridNode = baseDesignerNode as BaseGridNode ;
			if ( gridNode.HasVariableSDT )
			{
				return gridNode.GetVariableSDT();
			}
			// Example: a grid with no SDT variable of its own, placed inside an attributes node
			// whose SDTLevel is empty, makes this call return that attributes node's
			// NameSDTVariable.
			return GetVariableSDT((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode) gridNode.ParentReference);
		}
		if ( baseDesignerNode is AttributesNode )
		{
			attNode = baseDesignerNode as AttributesNode ;
			if ( String.IsNullOrEmpty(attNode.SDTLevel) )
			{
				return attNode.NameSDTVariable;
			}
			return GetVariableSDT((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode) baseDesignerNode.ParentReference);
		}
		if ( baseDesignerNode is LayoutContentNode )
		{
			layoutContentNode = baseDesignerNode as LayoutContentNode ;
			if ( layoutContentNode.SDT != null )
			{
				return layoutContentNode.SDTValue;
			}
		}
		return String.Empty;
	}
	#pragma warning restore 1591

	#pragma warning disable 1591
	// Returns the SDT reference for the node and sets levelSDT to the level or dynamic variable
	// name inside it. It checks only the node's parent and grandparent for known shapes, and
	// otherwise recurses one level up. Reaching a node with no parent gives null and an empty
	// level.
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	internal Artech.Architecture.Common.Objects.KBObjectReference GetParentSDTAndLevel(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node, out System.String levelSDT)
	{
		Artech.Architecture.Common.Objects.KBObjectReference result;
		AttributesNode thisSDTAtts;
		BaseGridNode baseGrid;
		BaseGridNode parentGrid;
		// Defaults cover the root case, where no parent exists and nothing is found.
		result = null;
		levelSDT = String.Empty;
		LayoutContentNode layoutContentNode;
		if ( node.ParentReference != null )
		{
			// A column sits two levels under its grid (column, then GridColumnsNode, then grid),
			// so the grid's dynamic SDT and dynamic variable name are used.
			if ( node.ParentReference is GridColumnsNode )
			{
				baseGrid = node.ParentReference.ParentReference as BaseGridNode ;
				levelSDT = baseGrid.DynamicNameVariable;
				return baseGrid.DynamicSDT;
			}
			if ( node.ParentReference is AttributesNode )
			{
				thisSDTAtts = node.ParentReference as AttributesNode ;
				// An attributes node that declares its own SDT wins and supplies its own SDTLevel.
				if ( thisSDTAtts.SDT != null )
				{
					levelSDT = thisSDTAtts.SDTLevel;
					return thisSDTAtts.SDT;
				}
				// Attributes without an SDT inside a free-style section take the dynamic SDT of
				// the grid three levels up.
				if ( node.ParentReference.ParentReference is FreeStyleSectionNode )
				{
					parentGrid = node.ParentReference.ParentReference.ParentReference as BaseGridNode ;
					levelSDT = parentGrid.DynamicNameVariable;
					return parentGrid.DynamicSDT;
				}
				if ( node.ParentReference.ParentReference is LayoutContentNode )
				{
					layoutContentNode = node.ParentReference.ParentReference as LayoutContentNode ;
					// A layout content without an SDT also defers to the grid three levels up; one
					// with an SDT returns it with an empty level.
					if ( layoutContentNode.SDT == null )
					{
						parentGrid = node.ParentReference.ParentReference.ParentReference as BaseGridNode ;
						levelSDT = parentGrid.DynamicNameVariable;
						return parentGrid.DynamicSDT;
					}
					levelSDT = String.Empty;
					return layoutContentNode.SDT;
				}
			}
			// The recursive call overwrites levelSDT through its own out argument, so the earlier
			// empty default never leaks past an answer found higher up.
			return GetParentSDTAndLevel((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode) node.ParentReference, out levelSDT);
		}
		return result;
	}
	#pragma warning restore 1591

	#pragma warning disable 1591
	// grid_type and gridNode are not used; only contextual help is written on the load-event path.
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, System.Text.StringBuilder sb)
	{
		AppendContextualHelpLoadEventInitializationCode(sb);
	}
	#pragma warning restore 1591

	#pragma warning disable 1591
	// Writes help only when the help value is non-empty and the root web form uses the HtmlBlock
	// generator. Unlike AppendContextualHelpInitializationCode, it does not check Visible or
	// whether the node is inside a grid.
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void AppendContextualHelpLoadEventInitializationCode(System.Text.StringBuilder sb)
	{
		if ( String.IsNullOrEmpty(ContextualHelpValue) )
		{
			return;
		}
		if ( (Instance.Root as WebFormNode).PanelBuilderGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.HtmlBlock )
		{
			AppendContextHelpUserControlLoadCode(sb);
		}
	}
	#pragma warning restore 1591

	#pragma warning disable 1591
	// Visibility lines are written before the contextual-help lines.
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	internal void AppendInitializationCode(System.Text.StringBuilder sb)
	{
		AppendVisibilityInitializationCode(sb);
		AppendContextualHelpInitializationCode(sb);
	}
	#pragma warning restore 1591

	#pragma warning disable 1591
	// Writes a hiding line only for nodes that are not visible and not direct children of
	// GridColumnsNode. Under the WorkWith generator, a vectorial field hides its own variable
	// control and any other field hides its table container; other generators always hide the
	// variable control. Example: if GetControlName("Variable") yields "SDTVar_Amount", the line is
	// "SDTVar_Amount.Visible = False".
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void AppendVisibilityInitializationCode(System.Text.StringBuilder sb)
	{
		if (Visible == false)
		{
			if ( !(ParentReference is GridColumnsNode) )
			{
				if ((Instance.Root as WebFormNode).PanelBuilderGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.WorkWith)
				{
					if ( IsVectorial )
					{
						sb.AppendLine(GetControlName("Variable") + ".Visible = False");
					}
					else
					{
						sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
					}
				}
				else
				{
					sb.AppendLine(GetControlName("Variable") + ".Visible = False");
				}
			}
		}
	}
	#pragma warning restore 1591

	#pragma warning disable 1591
	// True when any ancestor is a GridColumnsNode or a FreeStyleSectionNode; such nodes get their
	// HtmlBlock help only through the load-event path.
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private bool ContextHelpIsInitializedInLoadEvent()
	{
		return base.IsInsideParentType<GridColumnsNode>() || base.IsInsideParentType<FreeStyleSectionNode>();
	}
	#pragma warning restore 1591

	#pragma warning disable 1591
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	internal void AppendContextualHelpInitializationCode(System.Text.StringBuilder sb)
	{
		// Empty help writes nothing, and neither does a hidden node.
		if ( String.IsNullOrEmpty(ContextualHelpValue) )
		{
		}
		else if ( Visible )
		{
			Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum webPanelGenerator;
			// ContextualHelpValue is appended as expression text, not wrapped in quotes, so it
			// must already be a valid expression in the generated code.
			webPanelGenerator = (Instance.Root as WebFormNode).PanelBuilderGenerator;
			if ( webPanelGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.WorkWith )
			{
				// For a grid column under WorkWith, TitleFormat 3 is set and the column title
				// becomes an HTML string. The description is placed inside the single-quoted
				// literal, and the help value is passed through LanviRaEncodeForHtmlAttribute.Udp
				// into the title attribute.
				if ( ParentReference is GridColumnsNode )
				{
					sb.AppendLine(GetControlName("Variable") + ".TitleFormat = 3");
					sb.AppendLine(GetControlName("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() +
					"</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
				}
				else
				{
					// Outside grids, WorkWith shows the help as the tooltip of the node's
					// context-help image control.
					sb.AppendLine(GetControlName("ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
				}
			}
			else
			{
				// For generators other than WorkWith, nodes inside grid columns or free-style
				// sections return here. HtmlBlock gets control-list code, and any other generator
				// gets no help code.
				if (ContextHelpIsInitializedInLoadEvent())
				{
					return;
				}
				if ( webPanelGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.HtmlBlock )
				{
					AppendContextHelpUserControlLoadCode(sb);
				}
			}
		}
	}
	#pragma warning restore 1591

	#pragma warning disable 1591
	// Writes lines that create a controls-list item, attach it to the variable control's
	// InternalName, optionally set its position, set its Html to the help expression and add it to
	// the web panel's list. The item must be created before its fields are set and added last.
	// Both variable names come from the web panel's GetVariableName.
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void AppendContextHelpUserControlLoadCode(System.Text.StringBuilder sb)
	{
		WebFormNode webPanel;
		webPanel = Instance.Root as WebFormNode;
		String ContextualHelpControlsListItem = webPanel.GetVariableName("ContextualHelpControlsListItem");
		sb.AppendLine("&" + ContextualHelpControlsListItem + " = new SELDAZOControlsList.ControlsListItem()");
		sb.AppendLine("&" + ContextualHelpControlsListItem + ".AttachedControl = " + GetControlName("Variable") + ".InternalName");
		// The position is set to "up" only for dynamic control info (image, checkbox or combo with
		// descriptions) or a base control; other controls keep whatever default the list item has.
		if ( IsDynamicControlInfo || IsControlInfo(LanviRaControlType_Enum.BaseControl) )
		{
			sb.AppendLine("&" + ContextualHelpControlsListItem + ".Position = \"up\"");
		}
		sb.AppendLine("&" + ContextualHelpControlsListItem + ".Html = " + ContextualHelpValue);
		sb.AppendLine("&" + webPanel.GetVariableName("ContextualHelpControlsList") + ".Add(&" + ContextualHelpControlsListItem + ")");
	}
	#pragma warning restore 1591

	#pragma warning disable 1591
	// Image and checkbox count as dynamic. Any type other than a combo box does not. A combo box
	// counts only when its input type is Descriptions.
	internal bool IsDynamicControlInfo
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		get
		{
			ControlInfoNode controlInfo;
			if ( IsControlInfo(LanviRaControlType_Enum.Image) )
			{
				return true;
			}
			if ( IsControlInfo(LanviRaControlType_Enum.Checkbox) )
			{
				return true;
			}
			if ( !IsControlInfo(LanviRaControlType_Enum.ComboBox) )
			{
				return false;
			}
			// A ControlInfoNode child, when present, decides the combo's input type.
			controlInfo = GetChildByType<ControlInfoNode>() ;
			if ( controlInfo != null )
			{
				return controlInfo.InputType == Artech.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
			}
			Artech.Genexus.Common.Parts.SDT.SDTItem item;
			// Without a ControlInfoNode child, the SDT item named by FieldSpecifier is read. Its
			// InputType is taken from the object that the item's BasedOn key points to, read as an
			// int and compared with Descriptions.
			item = (Artech.Genexus.Common.Parts.SDT.SDTItem) GetSDTFromReference(SDT).GetItem(FieldSpecifier);
			return ((PropertiesObject) KBObject.Get(Instance.Model, item.BasedOn.Key)).GetPropertyValue<int>("InputType") == (int) Artech.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
		}
	}
	#pragma warning restore 1591
}
} // end of root namespace
