/*
 * Works out which SDT and level an SDT variable node belongs to by walking up its parent nodes. It
 * also writes generated event code as text into a StringBuilder, covering initial visibility and
 * contextual help. Which lines are written depends on the WebFormGenerator of the root
 * WebFormNode. Contextual help goes either into the initialization code or into the load event
 * code, depending on where the node sits.
 */
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Properties = Artech.Genexus.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Parts.WebForm;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using global::LanviRa.Utils;
	using LanviRa.Resources;
	using System;

	// These declare name templates built around {InternalName}. Later code asks GetControlName for
	// Variable and ContextHelpImage by the definition names used here.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons),
					CaptionProperties = "SDT:Field",
					InternalNameDescription = "Name",
					InternalNameVisible = false
				)]
	[ControlDef("Label", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "SDTVar_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "Table_Container_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Internal, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Internal, "SelectionSummary_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Internal, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Internal, "GridKey_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip,
		IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		#region GetVariableSDT
		// Fails with a WebPanelDesignerException when the node has no parent; otherwise the lookup
		// starts at the parent.
		public string GetVariableSDT()
		{
			BaseDesignerNode baseDesignerNode = Parent;
			if (baseDesignerNode == null)
			{
				throw new WebPanelDesignerException(ResponsiveMessages.ParentDesignerNodeNotFound(GetType(), Field));
			}
			return GetVariableSDT(baseDesignerNode);
		}

		// Works recursively. A grid with a RootGridSDT returns it, and a grid without one moves on
		// to its parent. An AttributesNode with a blank VariableLevel returns its VariableType;
		// with a level set it moves on. A LayoutContentNode ends the walk either way. Any other
		// node type ends with an empty string, and so does a null parent, since every type test
		// then fails. For example, an AttributesNode with a VariableLevel set, inside a grid whose
		// RootGridSDT is "X", yields "X".
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode is BaseGridNode)
			{
				BaseGridNode gridNode = baseDesignerNode as BaseGridNode;

				if (gridNode.RootGridSDT != null)
					return gridNode.RootGridSDT;
			}
			// ATTRIBUTES
			else if (baseDesignerNode is AttributesNode)
			{
				AttributesNode attributesNode = baseDesignerNode as AttributesNode;

				if (string.IsNullOrWhiteSpace(attributesNode.VariableLevel))
					return attributesNode.VariableType;
			}
			else if (baseDesignerNode is LayoutContentNode)
			{
				LayoutContentNode layoutContentNode = baseDesignerNode as LayoutContentNode;

				if (layoutContentNode.VariableKBReference != null)
					return layoutContentNode.VariableType;
				return string.Empty;
			}
			else
			{
				return string.Empty;
			}
			// Reached only from the grid and attributes branches that did not return.
			return GetVariableSDT(baseDesignerNode.Parent);
		}

		// Returns the KB reference of the SDT the node lives in and puts its level in levelSDT.
		// The first match going up wins. A node with no parent gives null and an empty level, but
		// node itself must not be null.
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
			if (node.Parent == null)
			{
				levelSDT = string.Empty;
				return null;
			}
			// if first element is atribute node
			if (node.Parent is AttributesNode attributesNode)
			{
				if (attributesNode.VariableKBReference != null)
				{
					levelSDT = attributesNode.VariableLevel;
					return attributesNode.VariableKBReference;
				}
				// if parent is in a free style
				if (node.Parent.Parent is FreeStyleSectionNode)
				{
					BaseGridNode freeStyleGridNode = node.Parent.Parent.Parent as BaseGridNode;
					levelSDT = freeStyleGridNode.RootGridSDT;
					return freeStyleGridNode.RootGridKBReference;
				}
				// if first element is in a layoutTab
				if (node.Parent.Parent is LayoutContentNode layoutContentNode)
				{
					if (layoutContentNode.VariableKBReference == null)
					{
						BaseGridNode layoutGridNode = node.Parent.Parent.Parent as BaseGridNode;
						levelSDT = layoutGridNode.RootGridSDT;
						return layoutGridNode.RootGridKBReference;
					}
					// A layout content node with its own reference has no level, so levelSDT is
					// empty.
					levelSDT = string.Empty;
					return layoutContentNode.VariableKBReference;
				}
				// No match at this attributes node, so the search goes on from its parent.
				return GetParentSDTAndLevel(node.Parent, out levelSDT);
			}
			// if first element is in a grid
			if (node.Parent is GridColumnsNode)
			{
				BaseGridNode gridNode = node.Parent.Parent as BaseGridNode;
				levelSDT = gridNode.RootGridSDT;
				return gridNode.RootGridKBReference;
			}
			return GetParentSDTAndLevel(node.Parent, out levelSDT);
		}
		#endregion

		// Only contextual help is written here; grid_type and gridNode are not read.
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "<Pending>")]
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			AppendContextualHelpLoadEventInitializationCode(sb);
		}

		private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
        {
			// Only help text that is not blank, under the NEXT generator, produces load event
			// code.
			if (!string.IsNullOrWhiteSpace(ContextualHelpValue) && (Instance.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.NEXT)
			{
				AppendContextHelpUserControlLoadCode(sb);
			}
		}

		#region VisibilityInitializationCode
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "<Pending>")]
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "<Pending>")]
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Visible nodes need no hiding code, and nodes with a GridColumnsNode child are
			// skipped.
			if (Visible)
			{
				return;
			}
			if (this.GetFirstChild<GridColumnsNode>() is GridColumnsNode)
			{
				return;
			}
			if ((Instance.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithForWeb)
			{
				// Under WorkWithForWeb, a conditional column hides only the variable control and
				// leaves the table visible. Any other node hides its whole table container.
				if (IsConditionalColumn)
				{
					/* if ConditionalColumn then TableControl(Visible), ColumnControl(Visible = false)*/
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
		#endregion /*VisibilityInitializationCode*/

		private bool ContextHelpIsInitializedInLoadEvent()
        {
			// Help for nodes inside grid columns or a free style section is written by the load
			// event path, so the initialization path leaves it out.
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "<Pending>")]
		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			// Hidden nodes and nodes without help text get no help code.
			if (string.IsNullOrWhiteSpace(ContextualHelpValue) || !Visible)
			{
				return;
			}
			WebFormGenerators_Enum webFormGenerator = (Instance.RootNode as WebFormNode).WebFormGenerator;
			if (webFormGenerator == WebFormGenerators_Enum.WorkWithForWeb)
			{
				// A node with a GridColumnsNode child puts the help into the column title as HTML.
				// The title holds the description and the help value passed through
				// LanviRaEncodeForHtmlAttribute.Udp.
				if (this.GetFirstChild<GridColumnsNode>() is GridColumnsNode)
                {
					string variableControlName = GetControlName("Variable");
					sb.AppendLine($"{variableControlName}.TitleFormat = 3");
					sb.AppendLine($"{variableControlName}.Title = '<div class=\"LanviRaSection_FloatLeft\">{Description}</div><div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp({ContextualHelpValue}) + '\"/>'");
				}
				else
				{
					// Otherwise the help value becomes the tooltip of the ContextHelpImage
					// control.
					sb.AppendLine(GetControlName("ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
				}
			}
			else
			{
				if (ContextHelpIsInitializedInLoadEvent())
				{
					return;
				}
				if (webFormGenerator == WebFormGenerators_Enum.NEXT)
				{
					AppendContextHelpUserControlLoadCode(sb);
				}
			}
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "<Pending>")]
		private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			// Writes code that creates a controls-list item and attaches it to the variable
			// control by internal name. The item's Html is set to ContextualHelpValue, which is
			// inserted as an expression rather than quoted, and the item is then added to the list
			// variable.
			WebFormNode wfNode = Instance.RootNode as WebFormNode;
			string prefix = "&" + wfNode.GetVariableName("ContextualHelpControlsListItem");
			sb.AppendLine(prefix + " = new K2BControlsList.ControlsListItem()");
			sb.AppendLine(prefix + ".AttachedControl = " + GetControlName("Variable") + ".InternalName");
			// Position "up" is written for dynamic controls and combo boxes; other controls get no
			// Position line.
			if (IsDynamicControlInfo)
			{
				sb.AppendLine(prefix + ".Position = \"up\"");
			}
			else
				if(IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.ComboBox))
            {
				sb.AppendLine(prefix + ".Position = \"up\"");
			}
			sb.AppendLine(prefix + ".Html = " + ContextualHelpValue);
			sb.AppendLine("&" + wfNode.GetVariableName("ContextualHelpControlsList") + ".Add(" + prefix + ")");
		}

		internal bool IsDynamicControlInfo
		{
			get
			{
				// Dynamic combo boxes and dynamic list boxes count as dynamic. An Edit control
				// counts only when its input type is Descriptions, and any other control type does
				// not.
				if (IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.DynamicComboBox) || IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.DynamicListBox))
				{
					return true;
				}
				if (!IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.Edit))
				{
					return false;
				}

				// A ControlInfoNode child sets the input type; without one, the InputType property
				// of the object named by the SDT item's Domain is used.
				ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
				if (controlInfoNode != null)
				{
					return controlInfoNode.InputType == Properties.ATT.InputType_Enum.Descriptions;
				}

				SDTItem item = GetSDTFromReference(SDT)[FieldSpecifier] as SDTItem;
				return ((Jalnora.Common.Properties.PropertiesObject)Instance.KBModel.Get(item.Domain.ToString())).GetPropertyValue<int>("InputType") == (int)Properties.ATT.InputType_Enum.Descriptions;
			}
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "<Pending>")]
        internal bool IsControlInfo(ControlInfoNode.LanviRaControlType_Enum controlType)
		{
			// A ControlInfoNode child decides the result. The two enum types are compared as ints
			// because they are different types.
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
			{
				return (int)controlInfoNode.ControlType == (int)controlType;
			}

			// Without a child, the SDT item picked by FieldSpecifier is used. An item with no
			// Domain counts as no match.
			SDTItem item = GetSDTFromReference(SDT)[FieldSpecifier] as SDTItem;
			if (item.Domain == null)
				return false;

			KBObject refObject = Instance.KBModel.Get(item.Domain.ToString());

			// A Domain or an Attribute is checked through its ControlType property. Any other
			// object found under that name gives false.
			if(refObject is Jalnora.Genexus.Common.Objects.Domain)
            {
				return ((Jalnora.Common.Properties.PropertiesObject)(refObject as Jalnora.Genexus.Common.Objects.Domain)).GetPropertyValue<int>("ControlType") == (int)controlType;
			}			
            else if (refObject is Jalnora.Genexus.Common.Objects.Attribute)
            {
				return ((Jalnora.Common.Properties.PropertiesObject)(refObject as Jalnora.Genexus.Common.Objects.Attribute)).GetPropertyValue<int>("ControlType") == (int)controlType;
			}


			return false;
		}

	}
}
