/*
 * Resolves which SDT a variable node belongs to by walking up the designer tree, and writes
 * generated-code lines into a StringBuilder. The class attributes declare the private variables
 * and controls the node owns, each named from a pattern containing {InternalName}.
 * AppendInitializationCode writes the visibility code first and then the contextual help code.
 * AppendLoadEventInitializationCode writes only the help code, and only for the
 * UserControlsAndHtml generator. For that generator, the initialization path skips nodes inside
 * grid columns or free-style sections, so their help is written by the load-event path.
 */
using System;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Parts.WebPanel;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Architecture.Common.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
	public class SDTVariableNode : BaseDesignerNode, INoSkip,
		IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty,
		INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem,
		IGetAvailableConditionalColumnClasses
	{
		// Recursive upward search: grids are passed through to their parent, a LayoutContentNode
		// ends the search with its SDT or empty, and an AttributesNode returns its SDT or keeps
		// climbing when it has none. A null or any other node type yields empty; for example, a
		// grid directly under an AttributesNode whose SDT is "X" returns "X".
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			BaseGridNode gridParent = baseDesignerNode as BaseGridNode;
			AttributesNode parent = baseDesignerNode as AttributesNode;
			if (gridParent != null)
			{
				return GetVariableSDT(gridParent.ParentInstance);
			}
			else if (baseDesignerNode is LayoutContentNode)
			{
				LayoutContentNode layoutContentNode = (LayoutContentNode)baseDesignerNode;
				if (layoutContentNode.SDT != null)
				{
					return layoutContentNode.SDT;
				}
				else
				{
					return string.Empty;
				}
			}
			else if (parent != null)
			{
				if (parent.SDT != null)
				{
					return parent.SDT;
				}
				else
				{
					// no tiene, sigo buscando
					return GetVariableSDT(parent.ParentInstance);
				}
			}
			return string.Empty;
		}

		// Returns the SDT reference and the SDT of the matching level in levelSDT, checking the
		// node itself, then its grandparent and great-grandparent. Apart from the null and
		// AttributesNode cases, it assumes those ancestor links exist, and for a GridColumnsNode
		// it assumes the grandparent is a BaseGridNode.
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node == null)
			{
				levelSDT = string.Empty;
				return null;
			}

			AttributesNode attsNode = node as AttributesNode;

			if (attsNode != null)
			{
				levelSDT = attsNode.SDT;
				return attsNode.SDT;
			}
			else if (node is GridColumnsNode)
			{
				// Grid columns sit two levels below their grid, so the grid two levels up supplies
				// both outputs.
				BaseGridNode gridNode = node.ParentInstance.ParentInstance as BaseGridNode;
				levelSDT = gridNode.SDT;
				return gridNode.SDT;
			}
			else if (node.ParentInstance.ParentInstance is BaseGridNode)
			{
				BaseGridNode baseGridNode = node.ParentInstance.ParentInstance as BaseGridNode;
				levelSDT = baseGridNode.SDT;
				return baseGridNode.SDT;
			}
			else if (node.ParentInstance.ParentInstance.ParentInstance is BaseGridNode)
			{
				BaseGridNode gridNode = node.ParentInstance.ParentInstance.ParentInstance as BaseGridNode;
				levelSDT = gridNode.SDT;
				return gridNode.SDT;
			}
			else if (node.ParentInstance.ParentInstance is LayoutContentNode ||
				node.ParentInstance.ParentInstance.ParentInstance is LayoutContentNode)
			{
				// The layout node may sit two or three levels up; the nearer one is taken first.
				LayoutContentNode formContent = (node.ParentInstance.ParentInstance as LayoutContentNode) ??
					(node.ParentInstance.ParentInstance.ParentInstance as LayoutContentNode);
				// A layout-level SDT has no grid level, so callers get the reference with an empty
				// level string.
				levelSDT = string.Empty;
				return formContent.SDT;
			}
			else if (node.ParentInstance.ParentInstance.ParentInstance is FreeStyleSectionNode)
			{
				// Steps past the free-style section and restarts the search from the node above
				// it.
				return GetParentSDTAndLevel(node.ParentInstance.ParentInstance.ParentInstance.ParentInstance, out levelSDT);
			}
			else
			{
				// Climbs two levels and retries; a null ancestor ends the search with null and an
				// empty level.
				return GetParentSDTAndLevel(node.ParentInstance.ParentInstance as BaseDesignerNode, out levelSDT);
			}
		}

		// Both arguments are ignored; only contextual help is written here.
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			AppendContextualHelpLoadEventInitializationCode(sb);
		}

		private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
		{
			// Runs only when help text is set and the form uses the UserControlsAndHtml generator.
			if ((!string.IsNullOrEmpty(ContextualHelpValue)) &&
				(this.TopParentType<WebFormNode>().WebFormGenerator == WebFormGenerators_Enum.UserControlsAndHtml))
			{
				AppendContextHelpUserControlLoadCode(sb);
			}
		}

		internal void AppendInitializationCode(StringBuilder sb)
		{
			// Visibility lines come before the help lines.
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
		}

		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Grid-column variables and visible nodes write nothing; only a hidden node outside
			// grid columns gets a Visible = False line.
			if ((this.ParentInstance is GridColumnsNode) || (Visible))
			{
				return;
			}

			// With a label under HtmlAndUserControls, hiding the table container also hides the
			// label and its texts; otherwise only the variable control is hidden.
			if (this.TopParentType<WebFormNode>().WebFormGenerator == WebFormGenerators_Enum.HtmlAndUserControls && HasLabel())
			{
				sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
			}
			else
			{
				sb.AppendLine(this.GetControlName("Variable") + ".Visible = False");
			}
		}

		private bool ContextHelpIsInitializedInLoadEvent()
		{
			return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
		}

		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			// Help code is written only for a visible node that has help text.
			if (string.IsNullOrEmpty(this.ContextualHelpValue))
				return;

			if (!Visible)
				return;

			WebFormGenerators_Enum webFormGenerator = this.TopParentType<WebFormNode>().WebFormGenerator;

			// For HtmlAndUserControls, a grid column puts the help into its title HTML next to the
			// description, and any other node uses the help image tooltip. The early return keeps
			// the user-control code below from also being written.
			if (webFormGenerator == WebFormGenerators_Enum.HtmlAndUserControls)
			{
				if (this.ParentInstance is GridColumnsNode)
				{
					sb.AppendLine(this.GetControlName("Variable") + ".TitleFormat = 3");
					// The help text is passed through LanviRaEncodeForHtmlAttribute.Udp in the
					// generated code before it goes into the title attribute.
					sb.AppendLine(String.Concat(new string[] { this.GetControlName("Variable"), ".Title = '<div class=\"LanviRaSection_FloatLeft\">", this.Description, "</div><div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(", this.ContextualHelpValue, ") + '\"/>'" }));
				}
				else
				{
					sb.AppendLine(String.Concat(this.GetControlName("ContextHelpImage"), ".TooltipText = ", this.ContextualHelpValue));
				}
				return;
			}

			// These nodes get their help from AppendContextualHelpLoadEventInitializationCode
			// instead.
			if (this.ContextHelpIsInitializedInLoadEvent())
				return;

			if (webFormGenerator == WebFormGenerators_Enum.UserControlsAndHtml)
			{
				AppendContextHelpUserControlLoadCode(sb);
			}
		}

		// Writes a new list item bound to this variable's control, sets its Html to the help
		// value, and adds it to the form-wide list. The item variable belongs to the form and is
		// reassigned on each call, so Add must come after its properties are set.
		private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			WebFormNode webFormParent = this.TopParentType<WebFormNode>();
			string contextualHelpControlsListItem = webFormParent.GetControlName("ContextualHelpControlsListItem");

			sb.AppendLine(String.Concat("&", contextualHelpControlsListItem, " = new K2BControlsList.ControlsListItem()"));
			sb.AppendLine(String.Concat("&", contextualHelpControlsListItem, ".AttachedControl = ", this.GetControlName("Variable"), ".InternalName"));

			// Dynamic controls and combo boxes get their help positioned "up".
			if (this.IsDynamicControlInfo || this.IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.ComboBox))
				sb.AppendLine(String.Concat("&", contextualHelpControlsListItem, ".Position = \"up\""));

			sb.AppendLine(String.Concat("&", contextualHelpControlsListItem, ".Html = ", this.ContextualHelpValue));
			sb.AppendLine(String.Concat("&", webFormParent.GetControlName("ContextualHelpControlsList"), ".Add(&", contextualHelpControlsListItem, ")"));
		}

		// True for dynamic combo or list boxes, and for Edit controls with mask input. Mask input
		// is read from the ControlInfoNode child if there is one; otherwise the InputType property
		// of the object behind the SDT item is compared with 1.
		internal bool IsDynamicControlInfo
		{
			get
			{
				if (IsControlInfo(Nodes.ControlInfoNode.LanviRaControlType_Enum.DynamicComboBox) ||
					IsControlInfo(Nodes.ControlInfoNode.LanviRaControlType_Enum.DynamicListBox))
				{
					return true;
				}

				if (IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.Edit))
				{
					ControlInfoNode controlInfo = this.GetChildByType<ControlInfoNode>();

					if (controlInfo != null)
					{
						return (controlInfo.AttInputType == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.MaskInput);
					}

					// With no ControlInfoNode, the SDT item named by FieldSpecifier is looked up,
					// and its referenced object supplies the setting.
					Jalnora.Genexus.Common.Parts.SDT.SDTItem item = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)GetSDTFromReference(SDT).GetChild(this.FieldSpecifier);

					return ((Jalnora.Common.Properties.PropertiesObject)this.Model.Get(item.Reference)).GetPropertyValue<int>("InputType") == 1;
				}

				return false;
			}
		}

		// A ControlInfoNode child takes precedence. Otherwise the ControlType property of the
		// Attribute or Domain referenced by the SDT item is compared with the enum's integer
		// value.
		internal bool IsControlInfo(ControlInfoNode.LanviRaControlType_Enum controlType)
		{
			ControlInfoNode controlInfo = this.GetChildByType<ControlInfoNode>();

			if (controlInfo != null)
			{
				return controlInfo.LanviRaControlType == controlType;
			}
			else
			{
				Jalnora.Genexus.Common.Parts.SDT.SDTItem item = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)GetSDTFromReference(SDT).GetChild(this.FieldSpecifier);

				if (item.Reference != null)
				{
					Jalnora.Architecture.Common.Objects.KBObject refObj = this.Model.Get(item.Reference);

					if (refObj is Jalnora.Genexus.Common.Objects.Attribute)
					{
						return ((Jalnora.Genexus.Common.Objects.Attribute)refObj).GetPropertyValue<int>("ControlType") ==
							(int)controlType;
					}
					else if (refObj is Jalnora.Genexus.Common.Objects.Domain)
					{
						return ((Jalnora.Genexus.Common.Objects.Domain)refObj).GetPropertyValue<int>("ControlType") ==
							(int)controlType;
					}
				}
			}

			// An item with no reference, or one that refers to something other than an Attribute
			// or Domain, never matches.
			return false;
		}
	}
}
