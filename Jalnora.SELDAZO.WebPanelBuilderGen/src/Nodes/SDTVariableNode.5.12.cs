/*
 * Emits GeneXus-style source lines into StringBuilder instances for an SDT variable node in a web
 * panel designer tree, covering visibility, contextual help and control-info setup.
 * GetParentSDTAndLevel climbs the ancestor chain to find which SDT reference and level the node's
 * field belongs to. AppendInitializationCode runs visibility, then contextual help, then
 * control-info steps, while AppendLoadEventInitializationCode adds only contextual help for the
 * K2B theme. The general contextual-help path skips nodes inside grid columns or free-style
 * sections, leaving them to the load-event path. IsControlInfo and IsDynamicControlInfo read the
 * control type from a child ControlInfoNode first, and otherwise from the attribute or domain the
 * SDT item is based on.
 */
using System.Text;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.ObjectViewer.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Builders.Controls;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper.Generation;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The name templates for variables, methods and controls carry an {InternalName} placeholder.
	// Keys such as Variable, ContextHelpImage and TableContainer are the ones passed to
	// GetControlName below.
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof (LanviRa.Resources.Icons) )]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof (LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof (LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof (LanviRa.Resources.Icons))]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof (LanviRa.Resources.Icons))]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof (LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required" )]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Public, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Public, "SelectionSummary_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Public, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Public, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Public, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Public, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Public, "{InternalName}_SourceDPItem", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Public, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Public, "{InternalName}_MatchCount", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Public, "{InternalName}_Iterator", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Handler, MethodVisibilityType_Enum.Protected, "&{InternalName}.CreateItem", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "{InternalName}_var_RightText", true)]
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "TextBlock_var_{InternalName}", true)]
	[ControlDef( "Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "SDTVar_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "{InternalName}_ColumnsFilterSection", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IVariablesDefinitionGenerator, IMethodsGenerator, IGridSDTVariableNode,
																IGridItem, IStandardGridDataColumn, IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn, IStandardGridColumn
	{
		// Returns the nearest ancestor's SDT reference and sets levelSDT to that ancestor's level.
		// For example, node under an AttributesNode with no SDT, under a FreeStyleSectionNode,
		// under grid G, yields G.ReferenceSDT and G.Level. The casts expect the grid ancestors to
		// be BaseGridNode instances.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			// Reaching the root without a match gives no SDT and an empty level.
			if (ParentNode(node) == null)
			{
				levelSDT = string.Empty;
				return null;
			}

			// For a grid column, the grid sits two levels up, above the GridColumnsNode.
			if (ParentNode(node) is GridColumnsNode)
			{
				BaseGridNode parentGridNode = ParentNode(ParentNode(node)) as BaseGridNode;
				levelSDT = parentGridNode.Level;
				return parentGridNode.ReferenceSDT;
			}

			if (ParentNode(node) is AttributesNode)
			{
				AttributesNode attrNode = ParentNode(node) as AttributesNode;

				// An AttributesNode's own SDT reference wins over anything higher in the tree.
				if (attrNode.ReferenceSDT != null)
				{
					levelSDT = attrNode.Level;
					return attrNode.ReferenceSDT;
				}

				if (ParentNode(ParentNode(node)) is FreeStyleSectionNode)
				{
					BaseGridNode parentGrid = ParentNode(ParentNode(ParentNode(node))) as BaseGridNode;
					levelSDT = parentGrid.Level;
					return parentGrid.ReferenceSDT;
				}

				// A layout-content grandparent with its own SDT is used directly; without one, the
				// grid above it supplies the SDT and level.
				if (ParentNode(ParentNode(node)) is LayoutContentNode)
				{
					LayoutContentNode layoutContentNode = ParentNode(ParentNode(node)) as LayoutContentNode;

					if (layoutContentNode.ReferenceSDT == null)
					{
						BaseGridNode baseGrid = ParentNode(ParentNode(ParentNode(node))) as BaseGridNode;
						levelSDT = baseGrid.Level;
						return baseGrid.ReferenceSDT;
					}

					// The layout's own SDT carries no level, so the level is reported as empty.
					levelSDT = string.Empty;
					return layoutContentNode.ReferenceSDT;
				}
			}

			// Any other parent, or an AttributesNode that matched no case, moves the search one
			// step up. The recursion ends at the root.
			return GetParentSDTAndLevel(ParentNode(node), out levelSDT);
		}

		// grid_type and gridNode are not used; only the K2B contextual-help item is added here.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			this.AppendContextualHelpLoadEventInitializationCode(sb);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
		{
			// The two ifs nest without braces, so code is emitted only when help text exists and
			// the K2B theme is selected.
			if (!string.IsNullOrEmpty(ContextualHelpValue))
			if ((base.Environment.RootNode as WebFormNode).GeneratorDisplayedHelpType == WebFormGenerators_Enum.GeneXusK2BTheme)
			{
				this.AppendContextHelpUserControlLoadCode(sb);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendInitializationCode(StringBuilder sb)
		{
			this.AppendVisibilityInitializationCode(sb);
			this.AppendContextualHelpInitializationCode(sb);
			this.AppendControlInfoInitialization(sb);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Visible nodes need no code. Grid columns are also skipped here.
			if (Visible || ParentNode(this) is GridColumnsNode)
			{
				return;
			}

			switch ((base.Environment.RootNode as WebFormNode).GeneratorDisplayedHelpType)
			{
				// Classic web forms hide the variable itself inside a grid. Outside a grid they
				// hide its table container control instead.
				case WebFormGenerators_Enum.GeneXusGxWebForms:
					if (IsInsideGrid())
					{
						sb.AppendLine(GetControlName("Variable") + ".Visible = False");
					}
					else
					{
						sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
					}
					break;

				default:
					sb.AppendLine(GetControlName("Variable") + ".Visible = False");
					break;
			}
		}

		// True when any ancestor is a grid columns node or a free-style section. Those nodes get
		// their help item from the load event instead.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ContextHelpIsInitializedInLoadEvent()
		{
			return IsInsideParentType<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridColumnsNode>() || IsInsideParentType<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.FreeStyleSectionNode>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			// Hidden nodes and nodes without help text get no help code.
			if (string.IsNullOrEmpty(ContextualHelpValue) || !Visible)
			{
				return;
			}

			WebFormGenerators_Enum generatorDisplayedHelpType = (base.Environment.RootNode as WebFormNode).GeneratorDisplayedHelpType;
			switch (generatorDisplayedHelpType)
			{
				case WebFormGenerators_Enum.GeneXusGxWebForms:
					// Outside grid columns, the help text becomes the tooltip of the help image
					// control. In a column, the column title becomes HTML holding the description
					// and a help div. The encoding call is written into the generated code, so
					// ContextualHelpValue is spliced in as an expression.
					if (!(ParentNode(this) is GridColumnsNode))
					{
						sb.AppendLine(GetControlName("ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
					}
					else
					{
						sb.AppendLine(GetControlName("Variable") + ".TitleFormat = 3");
						sb.AppendLine(GetControlName("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">"   + GetDescriptionValue() + "</div><div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
					}
					break;

				default:
					// Skipping nodes handled in the load event keeps the same help item from being
					// added twice in the K2B theme.
					if (!this.ContextHelpIsInitializedInLoadEvent() && generatorDisplayedHelpType == WebFormGenerators_Enum.GeneXusK2BTheme)
					{
						this.AppendContextHelpUserControlLoadCode(sb);
					}
					break;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			// The names of the form-level list and list-item variables come from properties of the
			// root WebFormNode.
			WebFormNode webForm = (base.Environment.RootNode as WebFormNode);
			string contextualHelpControlsListItemEditor = (string)GetProperty(webForm, "ContextualHelpControlsListItem");

			// The generated lines create a list item, attach it to the variable's control by
			// InternalName, set the HTML, and add the item to the form's list. For example, with
			// the item property "HelpItem", the first line reads "&HelpItem = new
			// K2BControlsList.ControlsListItem()".
			sb.AppendLine("&" + contextualHelpControlsListItemEditor + " = new K2BControlsList.ControlsListItem()");
			sb.AppendLine("&" + contextualHelpControlsListItemEditor + ".AttachedControl = " + GetControlName("Variable") + ".InternalName");

			// Dynamic controls and default-type controls get the item positioned "up"; others keep
			// the list item's own default.
			if (this.IsDynamicControlInfo || this.IsControlInfo(LanviRaControlType_Enum.Default))
			{
				sb.AppendLine("&" + contextualHelpControlsListItemEditor + ".Position = \"up\"");
			}

			sb.AppendLine("&" + contextualHelpControlsListItemEditor + ".Html = " + ContextualHelpValue);
			sb.AppendLine("&" + (string)GetProperty(webForm, "ContextualHelpControlsList") + ".Add(&" + contextualHelpControlsListItemEditor + ")");
		}
		// True for HTML editor and Presewn controls. Standard dropdowns count only when their
		// input type is a text box. Every other control type gives false.
		internal bool IsDynamicControlInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (IsControlInfo(LanviRaControlType_Enum.HTMLEditor) || IsControlInfo(LanviRaControlType_Enum.Presewn))
				{
					return true;
				}
				if (IsControlInfo(LanviRaControlType_Enum.StandardDropdown))
				{
					ControlInfoNode controlInfoNode;
					// A child ControlInfoNode overrides the KB definition.
					if ((controlInfoNode = GetChildByType<ControlInfoNode>()) != null)
					{
						return controlInfoNode.InputType == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.TextBox;
					}
					// Without a child node, the SDT item's based-on object is loaded, and its
					// InputType property is compared with 1.
					SDTItem sdtItem = GetSDTFromReference(this.SDT).GetItem(this.FieldSpecifier) as SDTItem;
					KBObject referencedObject = KBObject.Get(base.Environment.KnowledgeBase, sdtItem.BasedOn.Key);
					return ((Jalnora.Common.Properties.PropertiesObject)referencedObject).GetPropertyValue<int>("InputType") == 1;
				}
				return false;
			}
		}
		// Compares the given type with the child ControlInfoNode's type if one exists. Otherwise
		// it compares with the ControlType property of the attribute or domain the SDT item is
		// based on, using the enum's integer value.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsControlInfo(Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum controlType)
		{
			ControlInfoNode controlInfoNode;
			if ((controlInfoNode = GetChildByType<ControlInfoNode>()) != null)
			{
				return controlInfoNode.ControlType == controlType;
			}
			SDTItem sdtItem = GetSDTFromReference(this.SDT).GetItem(this.FieldSpecifier) as SDTItem;
			// Items not based on anything, missing objects, and objects that are neither
			// attributes nor domains fall through to false.
			if (sdtItem.BasedOn != null)
			{
				KBObject referencedObject = KBObject.Get(base.Environment.KnowledgeBase, sdtItem.BasedOn.Key);
				if (referencedObject != null)
				{
					if (referencedObject is Jalnora.Genexus.Common.Objects.Attribute)
					{
						return ((Jalnora.Common.Properties.PropertiesObject)((Jalnora.Genexus.Common.Objects.Attribute)referencedObject)).GetPropertyValue<int>("ControlType") == (int)controlType;
					}

					if (referencedObject is Jalnora.Genexus.Common.Objects.Domain)
					{
						return ((Jalnora.Common.Properties.PropertiesObject)((Jalnora.Genexus.Common.Objects.Domain)referencedObject)).GetPropertyValue<int>("ControlType") == (int)controlType;
					}
				}
			}
			return false;
		}
	}
}
