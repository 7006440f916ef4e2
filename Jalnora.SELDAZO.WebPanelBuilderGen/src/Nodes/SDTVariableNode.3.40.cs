/*
 * Works out which SDT a designer node's variable belongs to by walking up the node tree, and
 * writes generated event code text for visibility and contextual help into a StringBuilder. The
 * SDT lookups climb through grid, attributes, free-style and layout parents, and use a grid's own
 * SDT when it is an SDT grid. The code-writing methods branch on the root web form's generator
 * type: the default generator gets Visible, Title or TooltipText assignments, while GXUI gets a
 * controls-list item. Control-type checks use a child ControlInfoNode when there is one, and
 * otherwise read the ControlType or InputType property of the attribute or domain the SDT item is
 * based on.
 */
using System.CodeDom;
using System;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.GXplorer.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each variable and control name template holds an {InternalName} placeholder, so every
	// SDTVariable node gets its own set of names.
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Default, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Default, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Default, "GridKey_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Default, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Variable", (ControlType_Enum)1, ControlVisibilityType_Enum.Default, "SDTVar_{InternalName}", true )]
	[ControlDef("Label", (ControlType_Enum)1, ControlVisibilityType_Enum.Default, "TextBlock_var_{InternalName}", true )]
	[ControlDef("LeftText", (ControlType_Enum)1, ControlVisibilityType_Enum.Default, "{InternalName}_var_LeftText", true )]
	[ControlDef("RightText", (ControlType_Enum)1, ControlVisibilityType_Enum.Default, "{InternalName}_var_RightText", true )]
	[ControlDef("RequiredTextBlock", (ControlType_Enum)1, ControlVisibilityType_Enum.Default, "TextBlock_var_Required_{InternalName}", true )]
	[ControlDef("RunTimeSelectorTextBlock", (ControlType_Enum)1, ControlVisibilityType_Enum.Default, "RunTimeSelector_TextBlock_{InternalName}", true )]
	[ControlDef("ColumnsFilterSection", (ControlType_Enum)1, ControlVisibilityType_Enum.Default, "{InternalName}_ColumnsFilterSection", true )]
	[ControlDef("TableContainer", (ControlType_Enum)1, ControlVisibilityType_Enum.Default, "Table_Container_{InternalName}", true )]
	[ControlDef("ContextHelpImage", (ControlType_Enum)1, ControlVisibilityType_Enum.Default, "{InternalName}_var_ContextHelpImage", true )]
	[NodeDefinition("SDTVariable",false, "LanviRa.Resources.Icons, SDT" , typeof(LanviRa.Resources.Icons), InternalNameVisible=false, InternalNameDescription="Name", CaptionProperties="SDT:Field")]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator , IAbstractWebFormGenerator , INodeIsVisibleProperty , INodeGetDefaultValue , IVariablesGenerator , IGridSDTVariableNode , IGridItem , IGetAvailableConditionalColumnClasses
	{
			#region Methods
			// Returns null both for a null reference and for an object that is not an SDT, because
			// of the as cast.
			public SDT GetSDTFromReference(KBObjectReference objref)
			{
				if (objref!=null)
				{
					KBObject sdt = this.ActiveKB.DesignModel.Objects.Get(objref);
					return sdt as SDT;
				}
				return null;
			}
			// Starts the upward search at RootNode and throws a labelled designer exception, keyed
			// on Field, when the node has no root.
			public string GetVariableSDT()
			{
				BaseDesignerNode p = RootNode;
				if (p == null)
					throw new WebPanelDesignerException(Labels.GetLabel("SDT_Variable_Field_Parent_Missing", this.Field));
				return GetVariableSDT(p);
			}

			// Recurses upward through RootNode. A grid answers only if it is an SDT grid, and an
			// attributes node answers only when LevelSDT is empty. A layout node without an SDT,
			// or any other node type, ends the search with an empty string.
			public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
			{
				if (baseDesignerNode is BaseGridNode)
				{
					BaseGridNode bnode = baseDesignerNode as BaseGridNode;
					if (bnode.IsSDTGrid)
						return bnode.WebGridSDT();
					return GetVariableSDT(baseDesignerNode.RootNode);
				}
				if (baseDesignerNode is AttributesNode)
				{
					AttributesNode node = baseDesignerNode as AttributesNode;
					if (string.IsNullOrEmpty(node.LevelSDT))
						return node.SDTName;
					return GetVariableSDT(baseDesignerNode.RootNode);
				}
				if (baseDesignerNode is LayoutContentNode)
				{
					LayoutContentNode node = baseDesignerNode as LayoutContentNode;
					if (node.SDT != null)
						return node.SDTName;
				}
				return string.Empty;
			}

			// Climbs Parent links and returns the SDT reference, with the level path in levelSDT.
			// Reaching a node with no parent gives null and an empty level. Under grid columns the
			// grandparent is cast to BaseGridNode and its grid SDT is used.
			internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
			{
				if (node.Parent == null)
				{
					levelSDT = string.Empty;
					return null;
				}
				if (node.Parent is GridColumnsNode)
				{
					BaseGridNode bnode = node.Parent.Parent as BaseGridNode;
					levelSDT = bnode.WebGridSDT();
					return bnode.WebGridSDTKBObjectReference();
				}
				if (node.Parent is AttributesNode)
				{
					AttributesNode attributesNode = node.Parent as AttributesNode;
					// An attributes node with its own SDT wins over any enclosing grid or layout.
					if (attributesNode.SDT != null)
					{
						levelSDT = attributesNode.LevelSDT;
						return attributesNode.SDT;
					}
					// Inside a free-style section the grid is three levels up: attributes, then
					// section, then grid.
					if (node.Parent.Parent is FreeStyleSectionNode)
					{
						BaseGridNode bnode = node.Parent.Parent.Parent as BaseGridNode;
						levelSDT = bnode.WebGridSDT();
						return bnode.WebGridSDTKBObjectReference();
					}
					if (node.Parent.Parent is LayoutContentNode)
					{
						LayoutContentNode layoutContentNode = node.Parent.Parent as LayoutContentNode;
						// A layout with its own SDT is the top level, so the level path is empty.
						// Otherwise the grid above the layout supplies both values.
						if (layoutContentNode.SDT != null)
						{
							levelSDT = string.Empty;
							return layoutContentNode.SDT;
						}
						BaseGridNode bnode = node.Parent.Parent.Parent as BaseGridNode;
						levelSDT = bnode.WebGridSDT();
						return bnode.WebGridSDTKBObjectReference();
					}
				}
				// An attributes node under any other parent falls through here, and so does any
				// other parent type; the search repeats from the parent.
				return GetParentSDTAndLevel(node.Parent, out levelSDT);
			}
			// At load time only the contextual-help part is written; visibility is handled by
			// AppendInitializationCode.
			public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, System.Text.StringBuilder sb)
			{
				AppendContextualHelpLoadEventInitializationCode(sb);
			}
			private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
			{
				// Load-event help code is written only for the GXUI generator and only when help
				// text is set.
				if (!string.IsNullOrEmpty(ContextualHelpValue) && (this.RootNode as WebFormNode).WebFormGeneratorType == WebFormGenerators_Enum.GXUI)
				{
					this.AppendContextHelpUserControlLoadCode(sb);
				}
			}

			internal void AppendInitializationCode(StringBuilder sb)
			{
				AppendVisibilityInitializationCode(sb);
				AppendContextualHelpInitializationCode(sb);
			}

			private void AppendVisibilityInitializationCode(StringBuilder sb)
			{
				// Variables inside grid columns are never hidden here. The default generator hides
				// the table container, unless the variable is in a free-style grid; other
				// generators hide the variable control itself.
				if (!Visible && !(this.Parent is GridColumnsNode))
				{
					if ((this.RootNode as WebFormNode).WebFormGeneratorType != default(WebFormGenerators_Enum) || IsInsideFreeStyleGrid)
					{
						sb.AppendLine(this.ExpressionTo("Variable") + ".Visible = False");
					}
					else
					{
						sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
					}
				}
			}

			// For variables in grid columns or free-style sections,
			// AppendContextualHelpInitializationCode skips the GXUI item, so only
			// AppendContextualHelpLoadEventInitializationCode writes it for them.
			private bool ContextHelpIsInitializedInLoadEvent()
			{
				return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
			}

			internal void AppendContextualHelpInitializationCode(StringBuilder sb)
			{
				// Hidden variables and variables without help text get no help code.
				if (string.IsNullOrEmpty(ContextualHelpValue) || !Visible)
					return;
				WebFormGenerators_Enum gxType = (RootNode as WebFormNode).WebFormGeneratorType;
				if (gxType == default(WebFormGenerators_Enum))
				{
					if (Parent is GridColumnsNode)
					{
						// In a grid column the help goes into the column title: HTML that pairs
						// the description with a help element. The help value is spliced in as an
						// expression and encoded at run time for the title attribute.
						sb.AppendLine(this.ExpressionTo("Variable") + ".TitleFormat = 3"); 
						sb.AppendLine(this.ExpressionTo("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + Description + "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
					}
					else
					{
						// Outside grids the default generator puts the help in the tooltip of the
						// separate context-help image control.
						sb.AppendLine(this.ExpressionTo("ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
					}
				}
				else if (!ContextHelpIsInitializedInLoadEvent() && gxType == WebFormGenerators_Enum.GXUI)
				{
					// GXUI variables that are not initialized in the load event get their
					// controls-list item here.
					AppendContextHelpUserControlLoadCode(sb);
				}
			}

			// The item and list variable names come from the web form's properties. The item is
			// attached to the variable control's internal name and added to the list after its
			// Html is set.
			private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
			{
				WebFormNode webFormNode = this.RootNode as WebFormNode;
				string contextHelpUserControlName = (string)webFormNode.GetProperty("ContextualHelpControlsListItem");
				sb.AppendLine("&" + contextHelpUserControlName + " = new SELDAZOControlsList.ControlsListItem()");
				sb.AppendLine("&" + contextHelpUserControlName + ".AttachedControl = " + this.ExpressionTo("Variable") + ".InternalName");
				// Combo boxes, autocompletes that show descriptions, and web user controls get the
				// help positioned "up".
				if (IsDynamicControlInfo || IsControlInfo(LanviRaControlType_Enum.WebUserControl))
				{
					sb.AppendLine("&" + contextHelpUserControlName + ".Position = \"up\"");
				}
				sb.AppendLine("&" + contextHelpUserControlName + ".Html = " + ContextualHelpValue);
				sb.AppendLine("&" + ((string)webFormNode.GetProperty("ContextualHelpControlsList")) + ".Add(&" + contextHelpUserControlName + ")");			
			}

			// True for both combo box kinds. An autocomplete counts only when its input type is
			// Descriptions, read from the child ControlInfoNode or else from the object the SDT
			// item is based on.
			internal bool IsDynamicControlInfo
			{
				get
				{
					if (IsControlInfo(LanviRaControlType_Enum.ComboBox) || IsControlInfo(LanviRaControlType_Enum.uCombobox))
						return true;
					else if (IsControlInfo(LanviRaControlType_Enum.AutoComplete))
					{
						ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
						if (controlInfoNode != null)
						{
							return controlInfoNode.InputType == ATT.InputType_Enum.Descriptions;
						}
						SDTItem item = (SDTItem)this.GetSDTFromReference(this.SDT).Get(this.FieldSpecifier);
						KBObject basedOn = this.ActiveKB.DesignModel.Objects.Get(item.BasedOn.Key);
						return (basedOn.GetPropertyValue<int>("InputType") == (int)ATT.InputType_Enum.Descriptions);
					}
					return false;
				}
			}

			// A child ControlInfoNode decides on its own. Otherwise an item with no BasedOn gives
			// false. The ControlType property of an attribute or domain is compared as an int, and
			// any other object type gives false.
			internal bool IsControlInfo(LanviRaControlType_Enum controlType)
			{
				ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
				if (controlInfoNode != null)
					return (controlInfoNode.ControlType == controlType);
				else
				{
					SDTItem item = (SDTItem)this.GetSDTFromReference(this.SDT).Get(this.FieldSpecifier);
					if (item.BasedOn == null)
						return false;
					KBObject obj = this.ActiveKB.DesignModel.Objects.Get(item.BasedOn.Key);
					if (obj is Attribute)
					{
						Attribute attribute = (Attribute)obj;
						return attribute.GetPropertyValue<int>("ControlType") == (int)controlType;
					}
					if (obj is Domain)
					{
						Domain domain = (Domain)obj;
						return (domain.GetPropertyValue<int>("ControlType") == (int)controlType);
					}
					return false;
				}
			}
		#endregion
	}

}
