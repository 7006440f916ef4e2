/*
 * Emits generated event-code lines into a StringBuilder for an SDT variable node, covering its
 * hidden state, its contextual help and its control-info setup. The form generator read from the
 * document root decides which lines are written: URA uses the table container, column titles or
 * tooltips, and ASPNET adds help through a controls-list item. Control-type queries first check a
 * ControlInfoNode child and otherwise fall back to the attribute or domain that the SDT item is
 * based on in the model. GetFieldSpecifier walks the dotted FieldSpecifier through the SDT
 * structure to build an access path.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using System.Linq;
using System.Text;
using BusinessEntityProperties = Artech.Genexus.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons),
		ImageProperties = "ElementRelativePosition:Visible:Required",
		CaptionProperties = "SDT:Field",
		InternalNameDescription = "Name",
		InternalNameVisible = false
	)]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.HideAll, "SelectionSummary_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.HideAll, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.HideAll, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.HideAll, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.HideAll, "{InternalName}_SourceDPItem", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.HideAll, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.HideAll, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.HideAll, "GridKey_{InternalName}", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.HideAll, "{InternalName}_Iterator", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.HideAll, "{InternalName}_MatchCount", true)]
	[ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.TransactionReadonly, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.TransactionReadonly, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.TransactionReadonly, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.TransactionReadonly, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.TransactionReadonly, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.TransactionReadonly, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.TransactionReadonly, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.TransactionReadonly, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.TransactionReadonly, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.TransactionReadonly, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("LanviRaDynamicComboSetValues", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Procedure, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.HideAll, "'{InternalName}_SetValues'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("LanviRaDynamicComboCreateItem", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Method, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.HideAll, "&{InternalName}.CreateItem", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// Writes help code only for the ASPNET generator and only when help text exists. Unlike
		// AppendContextualHelpInitializationCode, it does not check Visible or whether the node
		// sits in a grid or free-style section, so it serves nodes whose help is set up in the
		// load event.
		private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
		{
			if (!string.IsNullOrEmpty(this.ContextualHelpValue) && GetWebFormGenerator(this.Document.Root as WebFormNode) == WebFormGenerators_Enum.ASPNET)
			{
				this.AppendContextHelpUserControlLoadCode(sb);
			}
		}

		// Appends in a fixed order: the hidden state first, then help, then control info.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			this.AppendVisibilityInitializationCode(sb);
			this.AppendContextualHelpInitializationCode(sb);
			this.AppendControlInfoInitialization(sb);
		}

		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Visible nodes emit nothing, and so do nodes placed directly under a GridColumnsNode.
			if (this.Visible || this.Parent is GridColumnsNode)
			{
				return;
			}
			// Under URA outside a free-style grid, the whole table container is hidden, which
			// takes its label and texts with it. Otherwise only the Variable control is hidden.
			if (GetWebFormGenerator(this.Document.Root as WebFormNode) == WebFormGenerators_Enum.URA && !this.IsInsideFreeStyleGrid())
			{
				sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
			}
			else
			{
				sb.AppendLine(this.GetControlName("Variable") + ".Visible = False");
			}
		}

		// Nodes inside grid columns or free-style sections get their ASPNET help through the
		// load-event method instead of initialization code.
		private bool ContextHelpIsInitializedInLoadEvent()
		{
			return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
		}

		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			// Without help text, or when the node is hidden, no help code is written at all.
			if (string.IsNullOrEmpty(this.ContextualHelpValue) || !this.Visible)
			{
				return;
			}
			WebFormGenerators_Enum generator = GetWebFormGenerator(this.Document.Root as WebFormNode);
			if (generator == WebFormGenerators_Enum.URA)
			{
				// In a grid column the help is placed in the column title. TitleFormat 3 is set
				// before Title so that the title's HTML is used. ContextualHelpValue is spliced in
				// as an expression and HTML-encoded at run time by the generated code.
				if (this.Parent is GridColumnsNode)
				{
					sb.AppendLine(this.GetControlName("Variable") + ".TitleFormat = 3");
					sb.AppendLine(this.GetControlName("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + this.GetDescriptionValue() + "</div><div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + this.ContextualHelpValue + ") + '\"/>'");
				}
				else
				{
					// Outside grids, URA shows the help as the tooltip of the help image control.
					sb.AppendLine(this.GetControlName("ContextHelpImage") + ".TooltipText = " + this.ContextualHelpValue);
				}
			}
			else if (!this.ContextHelpIsInitializedInLoadEvent() && generator == WebFormGenerators_Enum.ASPNET)
			{
				// Generators other than URA and ASPNET produce no help code here.
				this.AppendContextHelpUserControlLoadCode(sb);
			}
		}

		// Creates a fresh list item, attaches it to the Variable control, sets its HTML and adds
		// it last, so the list receives a fully configured item. The item and list variable names
		// come from the root form's properties, so each node's block reuses the same item
		// variable.
		private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			WebFormNode webFormNode = this.Document.Root as WebFormNode;
			string contextHelpControlListItemName = (string)webFormNode.GetPropertyValue("ContextualHelpControlsListItem");
			sb.AppendLine("&" + contextHelpControlListItemName + " = new K2BControlsList.ControlsListItem()");
			sb.AppendLine("&" + contextHelpControlListItemName + ".AttachedControl = " + this.GetControlName("Variable") + ".InternalName");
			// Dynamic or master-detail controls get their help positioned "up".
			if (this.IsDynamicControlInfo || this.IsControlInfo(LanviRaControlType_Enum.MasterDetail))
			{
				sb.AppendLine("&" + contextHelpControlListItemName + ".Position = \"up\"");
			}
			sb.AppendLine("&" + contextHelpControlListItemName + ".Html = " + this.ContextualHelpValue);
			sb.AppendLine("&" + webFormNode.GetPropertyValue("ContextualHelpControlsList") + ".Add(&" + contextHelpControlListItemName + ")");
		}

		// SecurityAPI and SetTwoValues always count as dynamic. A Combo counts as dynamic only
		// when its input type is Descriptions, and any other control type is not dynamic.
		internal bool IsDynamicControlInfo
		{
			get
			{
				if (this.IsControlInfo(LanviRaControlType_Enum.SecurityAPI) || this.IsControlInfo(LanviRaControlType_Enum.SetTwoValues))
				{
					return true;
				}
				if (!this.IsControlInfo(LanviRaControlType_Enum.Combo))
				{
					return false;
				}
				ControlInfoNode controlInfo = this.GetChildByType<ControlInfoNode>();
				// When a ControlInfoNode child exists, its input type overrides the model's.
				if (controlInfo != null)
				{
					return controlInfo.InputType == BusinessEntityProperties.ATT.InputType_Enum.Descriptions;
				}
				// This line is reached only when IsControlInfo(Combo) was true with no
				// ControlInfoNode child, so that call already resolved the BasedOn object.
				SDTItem sdtItem = (SDTItem)GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
				return ((PropertiesObject)KBObject.Get(this.Document.Model, sdtItem.BasedOn.ObjectKey)).GetPropertyValue<int>("InputType") == (int)BusinessEntityProperties.ATT.InputType_Enum.Descriptions;
			}
		}

		// A ControlInfoNode child decides alone. Otherwise the ControlType property of the BasedOn
		// attribute or domain is compared as an int.
		internal bool IsControlInfo(LanviRaControlType_Enum controlType)
		{
			ControlInfoNode controlInfo = this.GetChildByType<ControlInfoNode>();
			if (controlInfo != null)
			{
				return controlInfo.ControlType == controlType;
			}
			SDTItem sdtItem = (SDTItem)GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
			// An item with no BasedOn, a BasedOn object not found in the model, or an object that
			// is neither an attribute nor a domain all give false.
			if (sdtItem.BasedOn == null)
			{
				return false;
			}
			KBObject basedOn = KBObject.Get(this.Document.Model, sdtItem.BasedOn.ObjectKey);
			if (basedOn == null)
			{
				return false;
			}
			if (basedOn is Jalnora.Genexus.Common.Objects.Attribute)
			{
				return ((PropertiesObject)basedOn).GetPropertyValue<int>("ControlType") == (int)controlType;
			}
			if (basedOn is Jalnora.Genexus.Common.Objects.Domain)
			{
				return ((PropertiesObject)basedOn).GetPropertyValue<int>("ControlType") == (int)controlType;
			}
			return false;
		}

		// Worked example with FieldSpecifier "Customer.Name", a collection root and a
		// non-collection level Customer. Index 0 appends "Item(0).Customer". Index 1 appends
		// ".Name", giving "Item(0).Customer.Name", which is returned when Name is a leaf.
		private string GetFieldSpecifier()
		{
			var sdt = this.GetSDTFromReference(this.SDT);
			SDTStructurePart structurePart = sdt.Parts.Get<SDTStructurePart>();
			string[] fields = this.FieldSpecifier.Split('.');
			StringBuilder path = new StringBuilder();
			int lastIndex = 0;
			ISDTStructureItem currentItem = structurePart.Root;
			// The loop ends when the fields run out or when the current item is no longer a level.
			for (int index = 0; index < fields.Length && currentItem is SDTLevel; index++)
			{
				SDTLevel level = (SDTLevel)currentItem;
				string fieldName = fields[index];
				if (index > 0)
				{
					path.Append(".");
				}
				if (level.IsCollection)
				{
					path.Append("Item(0)." + fieldName);
				}
				else
				{
					path.Append(fieldName);
				}
				var matches = level.Items.Where(item => item.Name == fieldName);
				// A name not found at a level throws, naming the field and the SDT.
				if (matches.Count() <= 0)
				{
					throw new WebPanelDesignerException(string.Format(msg.MSG3224, fieldName, sdt.Name));
				}
				// If names repeat within a level, the first match is taken.
				currentItem = (ISDTStructureItem)matches.ElementAt(0);
				lastIndex = index;
			}
			// A path that ends on a level rather than a leaf field yields null.
			if (currentItem is SDTLevel)
			{
				return null;
			}
			// If a leaf was reached before the last field, for example "Name.Extra" with Name a
			// leaf, then lastIndex is 0 and the field count is 2, so null is returned.
			if (lastIndex == fields.Length - 1)
			{
				return path.ToString();
			}
			return null;
		}

		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}

		public string GetContextualHelpValue()
		{
			return this.ContextualHelpValue;
		}

		// This is the same Variable control name that the visibility and help code address.
		public string ControlName
		{
			get
			{
				return this.GetControlName("Variable");
			}
		}
	}
}
