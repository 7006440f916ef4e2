/*
 * Works out which SDT a variable node draws from by climbing the designer tree, and writes
 * generated-code lines into a StringBuilder to set the node's visibility and contextual help.
 * GetVariableSDT returns only the SDT name, and GetParentSDTAndLevel returns the SDT reference
 * together with its level. The initialization appenders branch on the WebFormGenerator of the root
 * WebFormNode, choosing between LayoutTabs and PatternWeb output. IsControlInfo and
 * IsDynamicControlInfo take the control type from a ControlInfoNode child when there is one, and
 * otherwise from the SDT item's BasedOn object.
 */
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each control and variable definition builds its generated name from an "{InternalName}"
	// template, and keys such as "Variable" and "ContextHelpImage" are the ones passed to
	// GetVariable below. For example, a node with internal name Customer gets the control
	// SDTVar_Customer.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("ContextHelpImage", ControlType_Enum.UserControl, ControlVisibilityType_Enum.HiddenWhenInvisible, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("TableContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.HiddenWhenInvisible, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.UserControl, ControlVisibilityType_Enum.HiddenWhenInvisible, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.HiddenWhenInvisible, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.UserControl, ControlVisibilityType_Enum.HiddenWhenInvisible, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.UserControl, ControlVisibilityType_Enum.HiddenWhenInvisible, "{InternalName}_var_RightText", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Local, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Local, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Local, "GridKey_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.UserControl, ControlVisibilityType_Enum.HiddenWhenInvisible, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.UserControl, ControlVisibilityType_Enum.HiddenWhenInvisible, "{InternalName}_var_LeftText", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Local, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.UserControl, ControlVisibilityType_Enum.HiddenWhenInvisible, "SDTVar_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetVariableSDT()
		{
			BaseDesignerNode baseDesignerNode = (BaseDesignerNode)this.Parent;
			if (baseDesignerNode == null)
			{
				// Without a parent there is nothing to climb, so the error names the node by its
				// Field.
				throw new WebPanelDesignerException(WebPanelMessages.GetMessage(WebPanelDesignerMessages.BadSDTVariableTree, this.Field));
			}

			return this.GetVariableSDT(baseDesignerNode);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			// Resolution is recursive, and each branch either answers or hands the question to the
			// next node up. For example, take a grid without a collection that sits inside a
			// layout whose SDT is set: the grid is skipped and the layout's SDTName is returned.
			if (baseDesignerNode is BaseGridNode)
			{
				BaseGridNode baseGridNode = baseDesignerNode as BaseGridNode;
				if (baseGridNode.HasGridCollection)
				{
					return baseGridNode.SDTName;
				}

				return this.GetVariableSDT((BaseDesignerNode)baseGridNode.Parent);
			}

			if (baseDesignerNode is AttributesNode)
			{
				AttributesNode attributesNode = baseDesignerNode as AttributesNode;
				// An empty LevelSDT means the attributes node points at a whole structure, so its
				// PointedStructureName is the answer. A non-empty level defers the answer to the
				// parent.
				if (string.IsNullOrEmpty(attributesNode.LevelSDT))
				{
					return attributesNode.PointedStructureName;
				}

				return this.GetVariableSDT((BaseDesignerNode)baseDesignerNode.Parent);
			}

			if (baseDesignerNode is LayoutContentNode)
			{
				LayoutContentNode layout = baseDesignerNode as LayoutContentNode;
				if (layout.SDT != null)
				{
					return layout.SDTName;
				}
			}

			// A layout without an SDT, and any other node type, ends the search with an empty
			// string rather than climbing further.
			return string.Empty;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			// The root has been reached, so the result is no SDT and an empty level.
			if (node.ParentNode == null)
			{
				levelSDT = string.Empty;
				return null;
			}

			// A grid column sits two levels below its grid, and that grid supplies both the SDT
			// and its effective level.
			if (node.ParentNode is GridColumnsNode)
			{
				BaseGridNode gridNode = node.ParentNode.ParentNode as BaseGridNode;
				levelSDT = gridNode.GetEffectiveLevelSDT();
				return gridNode.SDT;
			}

			if (node.ParentNode is AttributesNode)
			{
				AttributesNode parentAttributes = node.ParentNode as AttributesNode;
				// The attributes node's own pointed structure takes precedence over anything
				// higher in the tree.
				if (parentAttributes.PointedStructure != null)
				{
					levelSDT = parentAttributes.LevelSDT;
					return parentAttributes.PointedStructure;
				}

				// When the attributes node has no structure of its own, the grandparent decides. A
				// free-style section defers to the grid above it. A layout uses its own SDT at the
				// top level, which is why the level is empty, or else the grid above it.
				if (node.ParentNode.ParentNode is FreeStyleSectionNode)
				{
					BaseGridNode parentGrid = node.ParentNode.ParentNode.ParentNode as BaseGridNode;
					levelSDT = parentGrid.GetEffectiveLevelSDT();
					return parentGrid.SDT;
				}

				if (node.ParentNode.ParentNode is LayoutContentNode)
				{
					LayoutContentNode layout = node.ParentNode.ParentNode as LayoutContentNode;
					if (layout.SDT != null)
					{
						levelSDT = string.Empty;
						return layout.SDT;
					}

					BaseGridNode layoutGrid = node.ParentNode.ParentNode.ParentNode as BaseGridNode;
					levelSDT = layoutGrid.GetEffectiveLevelSDT();
					return layoutGrid.SDT;
				}

				// For any other grandparent the climb restarts from the attributes node itself.
				return this.GetParentSDTAndLevel((BaseDesignerNode)node.ParentNode, out levelSDT);
			}

			// Parent types that carry no SDT information are passed over, and the climb continues
			// upward.
			return this.GetParentSDTAndLevel((BaseDesignerNode)node.ParentNode, out levelSDT);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, System.Text.StringBuilder sb)
		{
			// The grid type and grid node are not used; the only load-event work is contextual
			// help.
			this.AppendContextualHelpLoadEventInitializationCode(sb);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendContextualHelpLoadEventInitializationCode(System.Text.StringBuilder sb)
		{
			if (string.IsNullOrEmpty(this.ContextualHelpValue))
			{
				return;
			}

			// Only the PatternWeb generator registers help in the load event. In the LayoutTabs
			// case it is set in AppendContextualHelpInitializationCode.
			if ((this.Instance.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.PatternWeb)
			{
				this.AppendContextHelpUserControlLoadCode(sb);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void AppendInitializationCode(StringBuilder sb)
		{
			// Visibility lines are emitted before any contextual-help lines.
			this.AppendVisibilityInitializationCode(sb);
			this.AppendContextualHelpInitializationCode(sb);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			if (this.Visible) return; // Always visible, nothing to add to code.

			// Hidden grid columns get no visibility line here.
			if (this.ParentElement is GridColumnsNode)
			{
				return;
			}

			if ((this.Instance.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.LayoutTabs)
			{
				// Under LayoutTabs, a node inside a table container hides only its variable
				// control; otherwise the control named by GetTableContainerControlName is hidden.
				if (this.IsInsideTableContainer)
				{
					sb.AppendLine(this.GetVariable("Variable") + ".Visible = False");
				}
				else
				{
					sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
				}
			}
			else
			{
				sb.AppendLine(this.GetVariable("Variable") + ".Visible = False");
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool ContextHelpIsInitializedInLoadEvent()
		{
			// Not in ContextualHelp property, but in load event.
			return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			if (string.IsNullOrEmpty(this.ContextualHelpValue))
			{
				return;
			}

			// A hidden node gets no contextual help.
			if (!this.Visible)
			{
				return;
			}

			WebFormGenerators_Enum formGenerator = (this.Instance.RootNode as WebFormNode).WebFormGenerator;

			if (formGenerator == WebFormGenerators_Enum.LayoutTabs)
			{
				// In a grid column the help goes into the column title. TitleFormat is set to 3
				// and the title is HTML holding the description and a help div.
				// ContextualHelpValue is inserted as an expression in the generated code, wrapped
				// in the encoding call, not as a quoted literal.
				if (this.ParentElement is GridColumnsNode)
				{
					sb.AppendLine(this.GetVariable("Variable") + ".TitleFormat = 3");
					sb.AppendLine(this.GetVariable("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + this.Description
						+ "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + this.ContextualHelpValue + ") + '\"/>'");
				}
				else
				{
					// Outside grid columns the help expression becomes the tooltip of the
					// ContextHelpImage control.
					sb.AppendLine(this.GetVariable("ContextHelpImage") + ".TooltipText = " + this.ContextualHelpValue);
				}
			}
			else if (!this.ContextHelpIsInitializedInLoadEvent() && formGenerator == WebFormGenerators_Enum.PatternWeb)
			{
				this.AppendContextHelpUserControlLoadCode(sb);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			string itemVarName;
			WebFormNode webFormNode;

			webFormNode = this.Instance.RootNode as WebFormNode;

			// The item and list variable names come from the WebFormNode, so every node reuses the
			// same item variable. Creating it with "new" on each call stops fields from the
			// previous node carrying over.
			itemVarName = webFormNode.GetVariableName("ContextualHelpControlsListItem");

			sb.AppendLine("&" + itemVarName + " = new SELDAZOControlsList.ControlsListItem()");

			// The item is tied to the control through the generated variable control's
			// InternalName at run time.
			sb.AppendLine("&" + itemVarName + ".AttachedControl = " + this.GetVariable("Variable") + ".InternalName");

			// Dynamic controls and web panel user controls get their help positioned "up". All
			// other controls leave Position unset.
			if (this.IsDynamicControlInfo || this.IsControlInfo(LanviRaControlType_Enum.WebPanelUserControl))
			{
				sb.AppendLine("&" + itemVarName + ".Position = \"up\"");
			}

			sb.AppendLine("&" + itemVarName + ".Html = " + this.ContextualHelpValue);

			string jsonArrayVarName = webFormNode.GetVariableName("ContextualHelpControlsList");

			// Adding the item to the form-level list is the last step, after all of its fields
			// have been set.
			sb.AppendLine("&" + jsonArrayVarName + ".Add(&" + itemVarName + ")");
		}

		internal bool IsDynamicControlInfo
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Suggest and DynamicComboBox always count as dynamic. A ComboBox counts only when
				// its input type is Descriptions, and any other control type is not dynamic.
				if (this.IsControlInfo(LanviRaControlType_Enum.Suggest) || this.IsControlInfo(LanviRaControlType_Enum.DynamicComboBox))
				{
					return true;
				}

				if (!this.IsControlInfo(LanviRaControlType_Enum.ComboBox))
				{
					return false;
				}

				// An explicit ControlInfoNode child overrides the SDT definition. Without one,
				// InputType is read from the object the SDT item is BasedOn.
				ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();
				if (controlInfoNode != null)
				{
					return controlInfoNode.DynamicControlType == ATT.InputType_Enum.Descriptions;
				}

				SDTItem item = this.GetSDTFromReference(this.SDT).Item(this.FieldSpecifier);
				Jalnora.Common.Properties.PropertiesObject propertiesObject = KBObject.Get(this.Instance.Model, item.BasedOn.Key) as Jalnora.Common.Properties.PropertiesObject;
				return (propertiesObject.GetPropertyValue<int>("InputType") == (int)ATT.InputType_Enum.Descriptions);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal bool IsControlInfo(LanviRaControlType_Enum controlType)
		{
			// Control type is resolved in this order: the ControlInfoNode child first, then the
			// ControlType property of the SDT item's BasedOn attribute or domain, compared as an
			// int.
			ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
			{
				return controlInfoNode.ControlType == controlType;
			}

			SDTItem item = this.GetSDTFromReference(this.SDT).Item(this.FieldSpecifier);
			if (item.BasedOn != null)
			{
				KBObject prop = KBObject.Get(this.Instance.Model, item.BasedOn.Key);
				if (prop != null)
				{
					if (prop is Attribute)
					{
						return ((prop as Attribute).GetPropertyValue<int>("ControlType") == (int)controlType);
					}
					else if (prop is Domain)
					{
						return ((prop as Domain).GetPropertyValue<int>("ControlType") == (int)controlType);
					}
				}
			}

			// The result is false when the item has no BasedOn, when the object is not found, or
			// when it is neither an Attribute nor a Domain.
			return false;
		}
	}
}
