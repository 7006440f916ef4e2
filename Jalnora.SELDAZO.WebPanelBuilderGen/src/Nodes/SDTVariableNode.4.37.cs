/*
 * A designer node for a variable bound to one field of a structured data type (SDT). This part
 * finds which SDT variable, SDT reference and level the node belongs to by walking up its chain of
 * designer parents. It also writes generated source lines for initial visibility and contextual
 * help into a StringBuilder, choosing them by the web form generator in use and by where the node
 * sits. Control kind checks look at a ControlInfoNode child first and fall back to the properties
 * of the SDT item's source object.
 */
using System;
using System.Text;
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Infrastructure.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Constants;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Filter;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Sections.FreeStyle;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Objects;
using System.ComponentModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Sections.Tables;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties;
using Artech.Common.Helpers.Controls;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef or VariableDef pairs a key with a name pattern; the keys "Variable" and
	// "ContextHelpImage" are the ones looked up through GetControlName below.
	[ControlDef("Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.EnabledAndVisible, "SDTVar_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.IsVariable, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.IsVariable, "SelectionSummary_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.IsVariable, "GridKey_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.IsVariable, "S_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.EnabledAndVisible, "TextBlock_var_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.EnabledAndVisible, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.EnabledAndVisible, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.EnabledAndVisible, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.EnabledAndVisible, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.EnabledAndVisible, "{InternalName}_var_RightText", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.EnabledAndVisible, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.EnabledAndVisible, "{InternalName}_var_ContextHelpImage", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// Returns the enclosing grid only when this node is listed in that grid's
		// GridSDTVariables; a node that is merely nested somewhere under a grid gets null.
		public BaseGridNode GetBaseGridNodeIfInsideGrid() 
		{
			BaseGridNode grid = GetParent<BaseGridNode>();

			if (grid == null || !grid.GridSDTVariables.Contains(this))
				return null;

			return grid;
		}

		// Resolves the reference against this node's Model; a null reference, or one that resolves
		// to something other than an SDT, gives null.
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref != null)
			{
				KBObject obj = objref.Get(this.Model);
				if (obj != null && obj is SDT)
					return (SDT)obj;
			}
			return null;
		}

		// Starts the upward search from the nearest designer parent and throws
		// WebPanelDesignerException when the node has none.
		public string GetVariableSDT()
		{
			BaseDesignerNode parentNode = this.GetParent<BaseDesignerNode>();

			if (parentNode == null)
				throw new WebPanelDesignerException(Helper.GetResourceString("ERR_CanGetAbsTable", this.Field));

			return GetVariableSDT(parentNode);
		}

		// Walks up recursively until a node type that owns the variable is found. For example, if
		// a node sits in an AttributesNode with a GuidColumn, inside grid G with throughGrid(G)
		// true, the AttributesNode defers to G and the result is variableFromGrid(G). Any other
		// node type, or a null parent, ends the walk with an empty string rather than climbing
		// further.
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			BaseGridNode baseGridNode = baseDesignerNode as BaseGridNode;
			if (baseGridNode != null)
			{
				if (throughGrid(baseGridNode))
					return variableFromGrid(baseGridNode);
				else
					return GetVariableSDT(baseGridNode.GetParent<BaseDesignerNode>());
			}

			AttributesNode attributesnode = baseDesignerNode as AttributesNode;
			if (attributesnode != null) 
			{
				// A GuidColumn marks a nested level, so the variable belongs to an outer container
				// rather than to this AttributesNode.
				if (!string.IsNullOrEmpty(attributesnode.GuidColumn))
					return GetVariableSDT(baseDesignerNode.GetParent<BaseDesignerNode>());
				else
					return attributesnode.SDTVariable;
			}
			LayoutContentNode layoutContentNode = baseDesignerNode as LayoutContentNode; 
			if (layoutContentNode != null && layoutContentNode.Question != null)
				return layoutContentNode.SDT;

			return String.Empty;
		}
		
		// Returns the SDT reference that governs this node and sets levelSDT to the level inside
		// it. Reaching the root gives null with an empty level.
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			BaseGridNode baseGridNode;
			AttributesNode attributesnode;
			BaseGridNode gridNode;
			LayoutContentNode contentNestedInLayoutGridNode;
			BaseGridNode parentGridNode;

			if (node.GetParent<BaseDesignerNode>() == null)
			{
				levelSDT = string.Empty;
				return null;
			}
			else if (node.GetParent<BaseDesignerNode>() is GridColumnsNode)
			{
				// Grid columns hang directly under their grid, so the grandparent supplies both
				// the SDT and its level.
				baseGridNode = node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() as BaseGridNode;
				levelSDT = baseGridNode.Level;
				return baseGridNode.SDT;
			}
			else if (node.GetParent<BaseDesignerNode>() is AttributesNode)
			{
				attributesnode = node.GetParent<BaseDesignerNode>() as AttributesNode;

				if (attributesnode.SDT != null)
				{
					// For an AttributesNode with its own SDT, its GuidColumn serves as the level
					// string.
					levelSDT = attributesnode.GuidColumn;
					return attributesnode.SDT;
				}
				else if (node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() is FreeStyleSectionNode)
				{
					// Si el parent es una freestyle section significa que esta dentro de una grilla, ya que
					// freestyle section puede estar dentro de la grilla o en la elementos de la columna de la grilla
					gridNode = node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() as BaseGridNode;
					levelSDT = gridNode.Level;
					return gridNode.SDT;
				}
				else if (node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() is LayoutContentNode)
				{
					contentNestedInLayoutGridNode = node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() as LayoutContentNode;
					// A layout content node with a Question uses that Question as the SDT at the
					// top level; otherwise its parent grid supplies the SDT and level.
					if (contentNestedInLayoutGridNode.Question != null)
					{
						levelSDT = string.Empty;
						return contentNestedInLayoutGridNode.Question;
					}

					parentGridNode = node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() as BaseGridNode;
					levelSDT = parentGridNode.Level;
					return parentGridNode.SDT;
				}
			}

			// Any other parent type does not decide the answer, so the search repeats from the
			// parent until a matching case or the root is reached.
			return GetParentSDTAndLevel(node.GetParent<BaseDesignerNode>(), out levelSDT);
		}

		// grid_type and gridNode are not used; only the contextual help code depends on the node
		// itself.
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			AppendContextualHelpLoadEventInitializationCode(sb);
		}

		// Load-event help is written only for Wp3Generator. AppendContextualHelpInitializationCode
		// skips nodes inside grid columns or freestyle sections, so their help code is produced
		// here instead.
		private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
		{
			if(!String.IsNullOrEmpty(this.ContextualHelpValue))
				if (this.GetWebFormGenerator() == WebFormGenerators_Enum.Wp3Generator)
					AppendContextHelpUserControlLoadCode(sb);
		}

		// Visibility is appended first, then contextual help; the help step writes nothing for
		// hidden nodes.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
		}

		// Writes lines only for hidden nodes outside grid columns. With Wp2 outside a grid, the
		// table container is hidden rather than the variable control.
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			if (Visible)
				return;

			if (this.Parent is GridColumnsNode)
				return;

			if (this.GetWebFormGenerator() == WebFormGenerators_Enum.Wp2Generator)
			{
				if (this.IsInsideGrid)
					sb.AppendLine(GetControlName("Variable") + ".Visible = False");
				else
					sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
			}
			else
				sb.AppendLine(GetControlName("Variable") + ".Visible = False");
		}


		private bool ContextHelpIsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>(); //Due to dinamic grids
		}


		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			if (!String.IsNullOrEmpty(this.ContextualHelpValue))
			{
				if (!Visible)
					return;

				// Under Wp2 the help is set statically: grid columns embed it in the column title
				// as HTML with TitleFormat 3, while other nodes set it as the tooltip of the help
				// image control.
				WebFormGenerators_Enum generator = this.GetWebFormGenerator();             
				if (generator == WebFormGenerators_Enum.Wp2Generator)
				{
					if (this.Parent is GridColumnsNode)
					{
						sb.AppendLine(GetControlName("Variable") + ".TitleFormat = 3");
						sb.AppendLine(GetControlName("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + Description + "</div><div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + this.ContextualHelpValue + ") + '\"/>'");
					}
					else
						sb.AppendLine(GetControlName("ContextHelpImage") + ".TooltipText = " + this.ContextualHelpValue);
				}
				else
				{
					// These nodes get their help code in the Load event through
					// AppendLoadEventInitializationCode, so writing it here as well would add the
					// same item twice.
					if (ContextHelpIsInitializedInLoadEvent())
						return;

					if (generator == WebFormGenerators_Enum.Wp3Generator)
					{
						AppendContextHelpUserControlLoadCode(sb);
					}
				}
			}
		}

		// Builds one controls-list item whose variable name comes from the web form's
		// ContextualHelpControlsListItem property. For example, if that property is "Item", the
		// first line is "&Item = new K2BControlsList.ControlsListItem()". The item is attached to
		// the variable control, given the help HTML, and added to the list named by
		// ContextualHelpControlsList.
		private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			WebFormNode webForm = this.GetReferencedNode<WebFormNode>();
			String controlProperty = (String)webForm.GetPropertyValue<String>("ContextualHelpControlsListItem");

			sb.AppendLine("&" + controlProperty + " = new K2BControlsList.ControlsListItem()");
			sb.AppendLine("&" + controlProperty + ".AttachedControl = " + GetControlName("Variable") + ".InternalName");

			// Dynamic and default controls get the position "up"; every other control type leaves
			// Position unset.
			if (IsDynamicControlInfo || IsControlInfo(LanviRaControlType_Enum.Default))
			{
				sb.AppendLine("&" + controlProperty + ".Position = \"up\"");
			} 

			sb.AppendLine("&" + controlProperty + ".Html = " + ContextualHelpValue);
			sb.AppendLine("&" + webForm.GetPropertyValue<String>("ContextualHelpControlsList") + ".Add(&" + controlProperty + ")");
		}

		// True for dynamic combo boxes and list boxes, and for Edit controls whose input type is
		// Descriptions.
		internal bool IsDynamicControlInfo
		{
			get
			{
				if (IsControlInfo(LanviRaControlType_Enum.DynamicComboBox))
					return true;

				if (IsControlInfo(LanviRaControlType_Enum.DynamicListBox))
					return true;

				if (!IsControlInfo(LanviRaControlType_Enum.Edit))
					return false;

				// A ControlInfoNode child overrides the source object, and its InputType decides
				// the result.
				ControlInfoNode controlInfo = this.GetChildByType<ControlInfoNode>();
				if (controlInfo != null)
					return controlInfo.InputType == ATT.InputType_Enum.Descriptions;

				// Without a ControlInfoNode, the SDT item at FieldSpecifier is resolved, and its
				// source object's InputType property decides the result.
				SDTItem sDTItem = (SDTItem)this.GetSDTFromReference(this.SDT).GetStructureItemByPath(this.FieldSpecifier);

				KBObject sourceObject = KBObject.Get(this.Model, sDTItem.Source.Key);  
				return ((PropertiesObject)sourceObject).GetPropertyValue<int>("InputType") == (int)ATT.InputType_Enum.Descriptions;
			}
		}

		// Compares the given type with the ControlInfoNode child's InputControlType when that
		// child exists. Otherwise it compares with the integer ControlType property of the item's
		// source attribute or domain.
		internal bool IsControlInfo(LanviRaControlType_Enum controlType)
		{
			ControlInfoNode control = this.GetChildByType<ControlInfoNode>();
			if (control != null)
				return control.InputControlType == controlType;
			else
			{
				SDTItem sDTItem = (SDTItem)this.GetSDTFromReference(this.SDT).GetStructureItemByPath(this.FieldSpecifier);
				// An item with no source, or a source that is neither an attribute nor a domain,
				// counts as no match.
				if (sDTItem.Source == null)
					return false;

				KBObject sourceObject = KBObject.Get(this.Model, sDTItem.Source.Key);  

				if (sourceObject is Jalnora.Genexus.Common.Objects.Attribute)
				{
					return ((PropertiesObject)(Jalnora.Genexus.Common.Objects.Attribute)sourceObject).GetPropertyValue<int>("ControlType") == (int)controlType;
				}
				else if (sourceObject is Domain)
				{
					return ((PropertiesObject)(Domain)sourceObject).GetPropertyValue<int>("ControlType") == (int)controlType;
				}
			}

			return false;
		}
	}
}
