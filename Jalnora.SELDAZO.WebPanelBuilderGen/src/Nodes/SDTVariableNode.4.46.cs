/*
 * Models a structured-data-type variable inside a web panel designer tree and writes
 * generated-code lines for it into a StringBuilder. The root WebFormNode's WebFormGenerator
 * decides what is emitted: WorkWithForWeb sets visibility, titles and tooltips directly, while
 * Angular registers context help in a controls list. The control type is read from a child
 * ControlInfoNode when one exists, and otherwise from the attribute or domain that the SDT field
 * is based on. Helper walks up the node tree find the SDT variable and structure that enclose a
 * node.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using Artech.Architecture.Common.Descriptors;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Services;
	using Artech.Architecture.Common.Wrappers;
	using Artech.Architecture.UI.Framework.Helpers;
	using Artech.Common.Framework.Commands;
	using Artech.Common.Framework.Selection;
	using Artech.Common.Helpers.Forms;
	using Artech.Common.Helpers.Structure;
	using Artech.Common.Helpers.Strings;
	using Artech.Common.Properties;
	using Artech.Common.Properties.Design;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.BDERules;
	using Artech.Genexus.Common.Interfaces;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts.SDT;
	using Artech.Genexus.Common.Properties;
	using Artech.Genexus.Common.Types;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.BDERules;
	using Jalnora.SELDAZO.Common.Nodes;
	using Jalnora.SELDAZO.Common.Objects.Branches;
	using Jalnora.SELDAZO.Common.Properties;
	using Jalnora.SELDAZO.Common.Services;
	using Jalnora.SELDAZO.Common.Utilities;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Nodes;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Util;
	using Jalnora.SELDAZO.WebPanelBuilderGen.BDERules;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Utilities;
	using Artech.Packages.Editors.UI.Controls;
	using Artech.Udm.Framework;
	using System;
	using System.ComponentModel;
	using System.Text;

	// These attributes declare the controls and variables the node contributes. Each name pattern
	// carries an {InternalName} placeholder. The NodeDefinition hides the internal name in the
	// designer and labels it "Name".
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Rendered, "{InternalName}_var_LeftText", true),
	ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Rendered, "Table_Container_{InternalName}", true),
	ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Rendered, "TextBlock_var_Required_{InternalName}", true),
	ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Rendered, "{InternalName}_var_ContextHelpImage", true),
	ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Rendered, "{InternalName}_var_RightText", true),
	ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Rendered, "RunTimeSelector_TextBlock_{InternalName}", true),

	VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Rendered, "S_{InternalName}", true),
	VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Rendered, "IsVisibleSDTVar_{InternalName}", true),
	VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Rendered, "SelectionSummary_{InternalName}", true),
	VariableDef("GridKeySDT", VariableVisibilityType_Enum.Rendered, "GridKey_{InternalName}", true),
	ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Rendered, "SDTVar_{InternalName}", true),
	ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Rendered, "TextBlock_var_{InternalName}", true),
	NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// Walks up from the given node, not from this instance, and returns the first enclosing
		// SDT variable name it can settle on. It returns an empty string when it reaches a node
		// type it does not handle.
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode is BaseGridNode)
			{
				BaseGridNode gridNode = baseDesignerNode as BaseGridNode;
				if (gridNode.IsSDTBased)
				{
					return gridNode.SDTVariable;
				}
				// A grid that is not SDT-based has no variable of its own, so the search continues
				// at its parent.
				return GetVariableSDT((BaseDesignerNode)gridNode.Parent);
			}
			else if (baseDesignerNode is AttributesNode)
			{
				AttributesNode attributesNode = baseDesignerNode as AttributesNode;
				// An attributes node returns its own SDTVariable only when its SDT is null or
				// empty; with an SDT set, the search climbs to the parent.
				if (string.IsNullOrEmpty(attributesNode.SDT))
				{
					return attributesNode.SDTVariable;
				}
				return GetVariableSDT((BaseDesignerNode)baseDesignerNode.Parent);
			}
			else if (baseDesignerNode is LayoutContentNode)
			{
				LayoutContentNode layout = baseDesignerNode as LayoutContentNode;
				// A layout without a Structure falls through to the empty result; the walk never
				// continues past a layout node.
				if (layout.Structure != null)
				{
					return layout.SDTVariable;
				}
			}

			return string.Empty;
		}

		// Resolves the SDT structure reference and level name for the nearest enclosing SDT
		// source, passing the level back through levelSDT. Reaching the root yields null and an
		// empty level.
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.Parent == null)
			{
				levelSDT = String.Empty;
				return null;
			}

			if (node.Parent is GridColumnsNode)
			{
				// Grid columns are expected to sit directly under a BaseGridNode, whose SDT and
				// Structure are taken.
				BaseGridNode bgn = node.Parent.Parent as BaseGridNode;
				levelSDT = bgn.SDT;
				return bgn.Structure;
			}
			else if (node.Parent is AttributesNode)
			{
				AttributesNode atn = node.Parent as AttributesNode;
				if (atn.Structure != null)
				{
					levelSDT = atn.SDT;
					return atn.Structure;
				}
				// An attributes node with no Structure of its own borrows from the grid two levels
				// up when it sits in a free-style section.
				if (node.Parent.Parent is FreeStyleSectionNode)
				{
					BaseGridNode bgn = node.Parent.Parent.Parent as BaseGridNode;
					levelSDT = bgn.SDT;
					return bgn.Structure;
				}
				if (node.Parent.Parent is LayoutContentNode)
				{
					LayoutContentNode layout = node.Parent.Parent as LayoutContentNode;
					// A layout with its own Structure supplies it with an empty level; without
					// one, the grid above the layout supplies both values.
					if (layout.Structure == null)
					{
						BaseGridNode bgn = node.Parent.Parent.Parent as BaseGridNode;
						levelSDT = bgn.SDT;
						return bgn.Structure;
					}
					levelSDT = String.Empty;
					return layout.Structure;
				}
				// Any other arrangement keeps climbing one parent at a time until one of the cases
				// above matches or the root is reached.
				return GetParentSDTAndLevel((BaseDesignerNode)node.Parent, out levelSDT);
			}

			return GetParentSDTAndLevel((BaseDesignerNode)node.Parent, out levelSDT);
		}

		// Neither grid_type nor gridNode is used here; only Angular context-help code is appended.
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			this.AppendContextualHelpLoadEventInitializationCode(sb);
		}

		private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
		{
			// Unlike the non-load path, this neither checks Visible nor excludes nodes nested in
			// grid columns or free-style sections.
			if (!string.IsNullOrEmpty(this.ContextualHelpValue)
				&& (this.KB_Object.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Angular)
			{
				this.AppendContextHelpUserControlLoadCode(sb);
			}
		}

		internal void AppendInitializationCode(StringBuilder sb)
		{
			// Visibility lines are appended before context-help lines.
			this.AppendVisibilityInitializationCode(sb);
			this.AppendContextualHelpInitializationCode(sb);
		}

		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Visible nodes need no code, and nothing is emitted for a node directly under grid
			// columns.
			if (this.Visible || this.GetParent() is GridColumnsNode)
			{
				return;
			}

			if ((this.KB_Object.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithForWeb)
			{
				// Under WorkWithForWeb, the whole table container is hidden unless
				// IsInvisibleForWVD says to hide only the variable. Otherwise, for a Variable of
				// "Amount", the line is "Amount.Visible = False".
				if (this.IsInvisibleForWVD())
				{
					sb.AppendLine(this.Variable + ".Visible = False");
				}
				else
				{
					sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
				}
			}
			else
			{
				sb.AppendLine(this.Variable + ".Visible = False");
			}
		}

		private bool ContextHelpIsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}

		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			// Without help text, or when the node is hidden, nothing is emitted.
			if (string.IsNullOrEmpty(this.ContextualHelpValue) || !this.Visible)
			{
				return;
			}

			WebFormGenerators_Enum webFormGenerator = (this.KB_Object.RootNode as WebFormNode).WebFormGenerator;

			if (webFormGenerator == WebFormGenerators_Enum.WorkWithForWeb)
			{
				// In a grid column, help goes into the column title as HTML: TitleFormat 3 with
				// the description floated left and a help div. The help div's title attribute
				// holds the encoded help text.
				if (this.GetParent() is GridColumnsNode)
				{
					sb.AppendLine(Variable + ".TitleFormat = 3");
					// ContextualHelpValue is spliced in as a generated-code expression, not as a
					// quoted literal, so it is evaluated and encoded at run time.
					sb.AppendLine(Variable + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + this.Description + "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + this.ContextualHelpValue + ") + '\"/>'");
				}
				else
				{
					sb.AppendLine(this.ContextHelpImage + ".TooltipText = " + this.ContextualHelpValue);
				}
			}
			else if (!this.ContextHelpIsInitializedInLoadEvent() && webFormGenerator == WebFormGenerators_Enum.Angular)
			{
				// Angular nodes inside grid columns or free-style sections are skipped here,
				// leaving them to the load-event path. Generators other than WorkWithForWeb and
				// Angular get no help code.
				this.AppendContextHelpUserControlLoadCode(sb);
			}
		}

		private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			var webFormNode = this.KB_Object.RootNode as WebFormNode;
			// The item and list variable names come from the root web form. Every node reuses the
			// same item variable, re-created with new before each Add.
			string contextHelpControlInfo = webFormNode.ContextualHelpControlsListItem;

			sb.AppendLine("&" + contextHelpControlInfo + " = new SELDAZOControlsList.ControlsListItem()");
			sb.AppendLine("&" + contextHelpControlInfo + ".AttachedControl = " + this.Variable + ".InternalName");

			// Dynamic combo/list boxes and edit controls get their help positioned "up".
			if (this.IsDynamicControlInfo || this.IsControlInfo(LanviRaControlType_Enum.Edit))
			{
				sb.AppendLine("&" + contextHelpControlInfo + ".Position = \"up\"");
			}

			sb.AppendLine("&" + contextHelpControlInfo + ".Html = " + this.ContextualHelpValue);
			sb.AppendLine("&" + webFormNode.ContextualHelpControlsList + ".Add(&" + contextHelpControlInfo + ")");
		}

		internal bool IsDynamicControlInfo
		{
			get
			{
				// Dynamic combo and list boxes always count as dynamic.
				if (IsControlInfo(LanviRaControlType_Enum.DynamicComboBox) || IsControlInfo(LanviRaControlType_Enum.DynamicListBox))
				{
					return true;
				}

				if (IsControlInfo(LanviRaControlType_Enum.ComboBox))
				{
					var cii = this.GetChildByType<ControlInfoNode>();
					if (cii != null)
					{
						// A plain combo box counts as dynamic only when its input type is
						// Descriptions, read from the ControlInfoNode first.
						return cii.InputType == ATT.InputType_Enum.Descriptions;
					}

					// This lookup relies on IsControlInfo having just returned true without a
					// ControlInfoNode, which only happens when the field's BasedOn and its model
					// object both exist.
					var fieldRef = (SDTItem)this.GetSDTFromReference(this.SDT).GetField(this.FieldSpecifier);
					return ((PropertiesObject)this.KB_Object.Model.Get(fieldRef.BasedOn.Key)).GetPropertyValue<int>("InputType") == (int)ATT.InputType_Enum.Descriptions;
				}

				return false;
			}
		}

		internal bool IsControlInfo(LanviRaControlType_Enum controlType)
		{
			ControlInfoNode cin;

			// A child ControlInfoNode overrides whatever the SDT field's base object declares.
			if ((cin = this.GetChildByType<ControlInfoNode>()) != null)
			{
				return cin.Type == controlType;
			}

			var fieldRef = (SDTItem)this.GetSDTFromReference(this.SDT).GetField(this.FieldSpecifier);

			// Fields not based on anything, or based on an object missing from the model, never
			// match.
			if (fieldRef.BasedOn == null)
			{
				return false;
			}

			var kbObjectRef = (KBObject)this.KB_Object.Model.Get(fieldRef.BasedOn.Key);
			if (kbObjectRef == null)
			{
				return false;
			}
			// Only attributes and domains carry a ControlType property here; for either one, the
			// stored int is compared with the enum's numeric value.
			if (kbObjectRef is Jalnora.Genexus.Common.Objects.Attribute)
			{
				return ((PropertiesObject)(kbObjectRef as Jalnora.Genexus.Common.Objects.Attribute)).GetPropertyValue<int>("ControlType") == (int)controlType;
			}
			if (kbObjectRef is Domain)
			{
				return ((PropertiesObject)(kbObjectRef as Domain)).GetPropertyValue<int>("ControlType") == (int)controlType;
			}
			return false;
		}
	}
}
