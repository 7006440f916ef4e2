/*
 * Works out, for a designer node bound to an SDT field, which SDT variable or control name it
 * belongs to and which SDT reference and level enclose it, by walking up the designer tree from
 * its parent. It also appends lines of generated source to a StringBuilder that hide the control
 * and attach its contextual help. The root WebFormNode's SELDAZOGenerationStrategy decides which
 * lines are written: Loma sets titles or tooltips, and Abstract fills a shared controls-list item.
 * Control-type checks read a child ControlInfoNode when one exists, and otherwise read the
 * properties of the SDT item's base type.
 */
using System;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Extensions;

using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.ControlIntrospectorProvider;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.UI.Framework.Agent;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.WC;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.Genexus.Common.Properties.ATT;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using LanviRa.Resources;
using Jalnora.Architecture.UI.Framework.Services;
using static Jalnora.SELDAZO.ObjectDesigner.Interop.Extensions.SDTItemExtensions;
using static Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.SDTNodeHelpers;

using static Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WorkWithForWebHelper;
using Extension = Jalnora.Genexus.Common.Extensions;
using static Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseGridNode;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using static Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ServerEventsGenerator;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.PrivateClass, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.PrivateClass, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.PrivateClass, "GridKey_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.PrivateClass, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Unknown, ControlVisibilityType_Enum.InstancePublic, "TextBlock_var_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Unknown, ControlVisibilityType_Enum.InstancePublic, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.Unknown, ControlVisibilityType_Enum.InstancePublic, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Unknown, ControlVisibilityType_Enum.InstancePublic, "{InternalName}_var_LeftText", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Unknown, ControlVisibilityType_Enum.InstancePublic, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Unknown, ControlVisibilityType_Enum.InstancePublic, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Unknown, ControlVisibilityType_Enum.InstancePublic, "SDTVar_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Unknown, ControlVisibilityType_Enum.InstancePublic, "Table_Container_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		/// <summary>
		/// Starts the lookup at this node's parent. A node with no parent throws a
		/// WebPanelDesignerException whose resource message includes Field.
		/// </summary>
		public string GetVariableSDT()
		{
			BaseDesignerNode p_node = this.Parent;
			// Local node not found
			if (p_node == null)
			{
				throw new WebPanelDesignerException(StringResources.GetString(StringResources.Strings.WP_ERR_PANEL_NODE_NOT_FOUND, this.Field));
			}

			return GetVariableSDT(p_node);
		}

		/// <summary>
		/// Climbs until it reaches an owner that names the SDT. A grid row embedded in another grid
		/// defers to the grid's parent. An AttributesNode with FieldSpecified set also climbs, and
		/// one without it returns its own Field.
		/// </summary>
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode is BaseGridNode)
			{
				BaseGridNode node = baseDesignerNode as BaseGridNode;
				if (IEmbeddedGridNodeIsRow(node))
				{
					return GetVariableSDT(node.Parent);
				}
				else
					return node.VariableSDT;
			}
			else if (baseDesignerNode is AttributesNode)
			{
				AttributesNode node = baseDesignerNode as AttributesNode;
				if (node.FieldSpecified)
				{
					return GetVariableSDT(node.Parent);
				}
				else
				{
					return node.Field;
				}
			}

			// sdtvariablenodes declared inside work with freestyle sections
			if (baseDesignerNode is LayoutContentNode)
			{
				LayoutContentNode layoutContentNode = baseDesignerNode as LayoutContentNode;
				if (layoutContentNode.SDT != null)
				{
					return layoutContentNode.FreeStyleSDTControlName;
				}
			}

			// Any other parent type stops the climb and yields an empty string, and so does a
			// layout content node with no SDT.
			return string.Empty;
		}

		/// <summary>
		/// Returns the SDT reference that encloses the node and sets levelSDT to the inner level
		/// path. With no parent, it returns null and sets levelSDT to an empty string.
		/// </summary>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.Parent == null)
			{
				levelSDT = string.Empty;
				return null;
			}

			// A grid column's grandparent is read as the BaseGridNode, and that grid gives both
			// the SDT and its inner level.
			if (node.Parent is GridColumnsNode)
			{
				BaseGridNode grid = (node.Parent.Parent as BaseGridNode);
				levelSDT = grid.InnerVariableSDT;
				return grid.SDT;
			}
			else if (node.Parent is AttributesNode)
			{
				AttributesNode attributesNode = (node.Parent as AttributesNode);
				// An AttributesNode with its own SDT wins over any grid further up.
				if (attributesNode.SDT != null)
				{
					levelSDT = attributesNode.Field;
					return attributesNode.SDT;
				}

				// An attributes block inside a free-style section of a grid takes the SDT from the
				// grid three levels up.
				if (node.Parent.Parent is FreeStyleSectionNode)
				{
					BaseGridNode grid = (node.Parent.Parent.Parent as BaseGridNode);
					levelSDT = grid.InnerVariableSDT;
					return grid.SDT;
				}

				if (node.Parent.Parent is LayoutContentNode)
				{
					LayoutContentNode layoutContentNode = (node.Parent.Parent as LayoutContentNode);
					// A layout content node with its own SDT returns an empty level, which means
					// the top level of that SDT.
					if (layoutContentNode.SDT != null)
					{
						levelSDT = string.Empty;
						return layoutContentNode.SDT;
					}

					// A layout content node with no SDT falls back to the grid above it.
					BaseGridNode grid = (node.Parent.Parent.Parent as BaseGridNode);
					levelSDT = grid.InnerVariableSDT;
					return grid.SDT;
				}
			}

			// Any other parent is skipped, so the result comes from the nearest ancestor that
			// matches one of the cases above.
			return GetParentSDTAndLevel(node.Parent, out levelSDT);
		}

		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			AppendContextualHelpLoadEventInitializationCode(sb);
		}

		private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
		{
			// Nodes with no contextual help text write nothing.
			if (string.IsNullOrEmpty(ContextualHelpValue))
				return;

			WebFormNode webFormNode = this.Instance.RootNode as WebFormNode;
			// Only the Abstract strategy emits help in the load event. Unlike
			// AppendContextualHelpInitializationCode, this path does not check Visible.
			if (webFormNode.SELDAZOGenerationStrategy == WebFormGenerators_Enum.Abstract)
			{
				AppendContextHelpUserControlLoadCode(sb);
			}
		}

		internal void AppendInitializationCode(StringBuilder sb)
		{
			// Writes the visibility line first, then the help lines.
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
		}

		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Only hidden nodes write a line.
			if (Visible)
				return;

			// A node placed directly under grid columns gets no visibility line here.
			if (this.Parent is GridColumnsNode)
				return;

			WebFormNode webFormNode = this.Instance.RootNode as WebFormNode;
			// Outside Loma, or inside a user-control layout, the variable control itself is
			// hidden. Loma otherwise hides the whole table container.
			if (webFormNode.SELDAZOGenerationStrategy != WebFormGenerators_Enum.Loma || this.IsInsideUserControlLayout)
			{
				sb.AppendLine(this.GetFullInstanceName("Variable") + ".Visible = False");
			}
			else
			{
				sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
			}
		}

		private bool ContextHelpIsInitializedInLoadEvent()
		{
			// True when any ancestor is a grid-columns node or a free-style section.
			return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
		}

		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			// Both help text and visibility are required. ContextualHelpValue is written into the
			// output as an expression, not quoted.
			if (string.IsNullOrEmpty(ContextualHelpValue) || !Visible)
				return;

			WebFormNode webFormNode = this.Instance.RootNode as WebFormNode;
			switch (webFormNode.SELDAZOGenerationStrategy)
			{
				case WebFormGenerators_Enum.Loma:
					// A Loma grid column has no separate help image, so the help goes into the
					// column title: TitleFormat 3 with HTML that floats the description left and
					// carries the HTML-encoded help text as a title attribute.
					if (this.Parent is GridColumnsNode)
					{
						sb.AppendLine(this.GetFullInstanceName("Variable") + ".TitleFormat = 3");
						//Adjust control layout in Loma for the help text
						sb.AppendLine(this.GetFullInstanceName("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + Description + "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
					}
					else
					{
						// Outside grid columns, Loma shows the help as the tooltip of the
						// ContextHelpImage control.
						sb.AppendLine(this.GetFullInstanceName("ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
					}
					break;
				case WebFormGenerators_Enum.Abstract:
					// For Abstract, nodes in grid columns or free-style sections write nothing
					// here. Strategies other than Loma and Abstract write nothing at all.
					if (ContextHelpIsInitializedInLoadEvent())
					{
						return;
					}
					AppendContextHelpUserControlLoadCode(sb);
					break;
			}
		}
		/// <summary>
		/// Reuses one list-item variable named by the web form for every node. The steps must stay
		/// in order: create a new item, set its fields, then Add it last, so each node's item is
		/// complete before it joins the list.
		/// </summary>
		private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			WebFormNode webFormNode = this.Instance.RootNode as WebFormNode;

			string contextualHelp = webFormNode.GetVariableName("ContextualHelpControlsListItem");

			sb.AppendLine("&" + contextualHelp + " = new SELDAZOControlsList.ControlsListItem()");
			sb.AppendLine("&" + contextualHelp + ".AttachedControl = " + this.GetFullInstanceName("Variable") + ".InternalName");

			// Dynamic inputs and combo boxes get their help bubble positioned "up".
			if (IsDynamicControlInfo || IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.ComboBox))
			{
				sb.AppendLine("&" + contextualHelp + ".Position = \"up\"");
			}
			sb.AppendLine("&" + contextualHelp + ".Html = " + ContextualHelpValue);

			sb.AppendLine("&" + webFormNode.GetVariableName("ContextualHelpControlsList") + ".Add(&" + contextualHelp + ")");
		}

		/// <summary>
		/// True for a dynamic combo box or dynamic list box. It is also true for an Edit control
		/// whose InputType is Descriptions, read from the child ControlInfoNode if one exists,
		/// otherwise from the SDT item's base type object.
		/// </summary>
		internal bool IsDynamicControlInfo
		{
			get
			{
				if (IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.DynamicComboBox) || IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.DynamicListBox))
					return true;

				if (!IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.Edit))
					return false;

				ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();

				if (controlInfoNode != null)
					return controlInfoNode.InputType == InputType_Enum.Descriptions;

				// The base type object is read through PropertiesObject to get its InputType as an
				// int.
				var sdtVariable = GetSDTFromReference(SDT).Item(FieldSpecifier) as SDTItem;
				return (base.TransactionFromNode.KBModel.Objects.Get(sdtVariable.BaseType) as PropertiesObject).GetPropertyValue<int>("InputType") == (int)InputType_Enum.Descriptions;
			}
		}

		/// <summary>
		/// A child ControlInfoNode's Type takes precedence over the SDT item's base type.
		/// </summary>
		internal bool IsControlInfo(ControlInfoNode.LanviRaControlType_Enum controlType)
		{
			ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();

			if (controlInfoNode != null)
				return controlInfoNode.Type == controlType;

			var sdtVariable = GetSDTFromReference(SDT).Item(FieldSpecifier) as SDTItem;

			// An SDT item with no base type matches no control type.
			if (sdtVariable.BaseType == null)
				return false;

			KBObject varType = base.TransactionFromNode.KBModel.Objects.Get(sdtVariable.BaseType);
			// Only Domain and Attribute base types carry a ControlType that is compared, as an
			// int. Any other kind of object returns false.
			if (varType is Domain)
				return (varType as Domain).GetPropertyValue<int>("ControlType") == (int)controlType;
			if (varType is Jalnora.Genexus.Common.Objects.Attribute)
				return (varType as Jalnora.Genexus.Common.Objects.Attribute).GetPropertyValue<int>("ControlType") == (int)controlType;

			return false;
		}
	}
}
