/*
 * Produces the abstract web-form markup for a designer node bound to one field of an SDT, either
 * as a grid column or as a variable in an attributes section, and works out which SDT variable
 * name and SDT object that field belongs to by walking up the chain of parent nodes. Both markup
 * paths start from a base property set and a default class, add tooltip, alternate text and
 * date-picker settings, and pass the result to WebLayoutHelper. GetVariables adds extended-control
 * variable definitions only when the child ControlInfoNode selects a dynamic combobox, toggle or
 * suggest control type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Udm.Framework;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The keys in these definition attributes are what the node's lookups use;
	// GetColumnFiltersSectionControlName, for example, passes the key ColumnsFilterSection, whose
	// template here is {InternalName}_ColumnsFilterSection.
	[ControlDef("ContextHelpImage", ControlType_Enum.TextView, ControlVisibilityType_Enum.InsidePortletNode, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextView, ControlVisibilityType_Enum.InsidePortletNode, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.TextView, ControlVisibilityType_Enum.InsidePortletNode, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.TextView, ControlVisibilityType_Enum.InsidePortletNode, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.TextView, ControlVisibilityType_Enum.InsidePortletNode, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.TextView, ControlVisibilityType_Enum.InsidePortletNode, "{InternalName}_GridSettingsContainer", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextView, ControlVisibilityType_Enum.InsidePortletNode, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TextView, ControlVisibilityType_Enum.InsidePortletNode, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("Label", ControlType_Enum.TextView, ControlVisibilityType_Enum.InsidePortletNode, "TextBlock_var_{InternalName}", true)]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.InsidePortletNode, "IsVisibleSDTVar_{InternalName}", true)]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.InsidePortletNode, "GridKey_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.CssControlSetValues, MethodVisibilityType_Enum.InsidePortletNode, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Method, MethodVisibilityType_Enum.InsidePortletNode, "&{InternalName}.CreateItem", true)]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.InsidePortletNode, "{InternalName}_DynamicComboCategoryValue", true)]
	[ControlDef("Variable", ControlType_Enum.TextView, ControlVisibilityType_Enum.InsidePortletNode, "SDTVar_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.InsidePortletNode, "{InternalName}_SourceDPItem", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.InsidePortletNode, "{InternalName}_MatchCount", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.InsidePortletNode, "{InternalName}_Iterator", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.InsidePortletNode, "S_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.InsidePortletNode, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.InsidePortletNode, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.InsidePortletNode, "SelectionSummary_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Forwards to the three-argument overload with null for both extra arguments, so
			// callers that have no label position or label width settings can use the interface
			// member.
			return GetAbstractWebForm(webFormPart, null, null);
		}

		// Builds variable markup for an attributes section. The base properties and default class
		// come first, the editable-only and label settings are layered on top, and the required
		// class is appended last.
		private string GetAbstractWebFormForAttributesSection(string labelPosition, string labelWidth)
		{
			Dictionary<string, object> properties;
			string defaultValue;
			GetPropertiesForAttributesSectionVariable(out properties, out defaultValue);
			AppendAbstractSpecificProperties(properties, labelPosition, labelWidth);
			// The class token is appended with a leading space so the existing default value keeps
			// its own token; for example, a default of "Attribute" becomes "Attribute
			// Attribute_Required".
			if (Required)
				defaultValue = defaultValue + " Attribute_Required";
			string desc = Description;
			// The variable name is resolved through GetVariableSDT, which throws if this node has
			// no parent.
			return WebLayoutHelper.Variable(GetVariableSDT(), defaultValue, desc, null, properties);
		}

		// Invite message and maximum line count are only written when the field is editable. The
		// title entry uses Add, so the incoming dictionary must not already hold a title key or
		// Dictionary throws ArgumentException. The other keys use the indexer and overwrite any
		// earlier value.
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties, string labelPosition, string labelWidth)
		{
			if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
				properties["inviteMessage"] = InviteMessage;
			if (!Readonly && MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;
			WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, properties);
			if (!string.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			if (!string.IsNullOrEmpty(AlternateText))
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
			AppendDatePickerProperties(properties);
		}

		// Grid-column variant: the column class is built from the enclosing GridNode and the four
		// ShowIn size flags, and column visibility copies Visible.
		private string GetAbstractWebFormForGrid()
		{
			Dictionary<string, object> properties;
			string defaultValue;
			GetPropertiesForGridVariable(out properties, out defaultValue);
			// The leading space keeps the responsive classes separate from any class text the
			// layout helper places before them.
			properties["ColumnClass"] = " " + WebLayoutHelper.GetResponsiveColumnClasses(base.GetParent<GridNode>(), this, false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			properties["ColVisible"] = this.Visible;
			// Unlike the attributes path, the grid uses the key invitemsg and quote-escapes the
			// message.
			if (!this.Readonly && !string.IsNullOrEmpty(InviteMessage))
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
			if (!string.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			if (!string.IsNullOrEmpty(AlternateText))
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
			AppendDatePickerProperties(properties);
			// The caption gets " *" only for a required field that is editable; for Description
			// "Amount" with Readonly false and Required true it becomes "Amount *", and with
			// Readonly true it stays "Amount".
			return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), defaultValue, string.Format("{0}{1}", Description, !Readonly && Required ? " *" : ""), null, properties);
		}

		// Looks up this node's SDT item by the SDT reference and FieldSpecifier. A date-based item
		// with DatePicker turned off gets USE_DATEPICKER false; every other case gets
		// FLAT_DATEPICKER taken from DisplayFlat.
		private void AppendDatePickerProperties(Dictionary<string, object> properties)
		{
			SDTItem sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);
			if (sdtItem.BasedOn != null && IsDateVariable(sdtItem.BasedOn, ((KBObjectPart)base.FormDesignerPart).Model) && !this.DatePicker)
			{
				if (!base.IsInsideParentType<GridColumnsNode>())
					properties.Add("USE_DATEPICKER", false);
				else
					properties.Add("USE_DATEPICKER", false);
			}
			else if (!base.IsInsideParentType<GridColumnsNode>())
				properties.Add("FLAT_DATEPICKER", this.DisplayFlat);
			else
				properties.Add("FLAT_DATEPICKER", this.DisplayFlat);
		}

		public void DefineVariableBasedOnSDTITem(Variable var)
		{
			// Types the supplied variable from the same SDT item that the markup paths resolve.
			SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);
			CommonHelpers.SetVariableBasedOnSDTItem(var, sdtItem);
		}

		public IEnumerable<VariableDefinition> GetVariables()
		{
			// Starts empty, so nodes without one of the three extended control types contribute no
			// variables.
			var variables = Enumerable.Empty<VariableDefinition>();
			Domain oDomain;
			// Only the out domain is used here. It is passed on to the helper whether or not the
			// type is an enumerated domain.
			EDBTypeHelper.IsBasedOnEnumeratedDomain(this.TypeInfo, out oDomain);
			if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType() || HasSuggestLanviRaControlType())
				variables = variables.Union(LanviRaExtendedControlsHelper.GetExtendedControlValuesVariableDefinitions(base.Model, base.GetChildByType<ControlInfoNode>(), "SELDAZODynamicComboValue", "SELDAZODynamicComboValues", "SELDAZODynamicComboCategoryValue", "SELDAZODynamicComboSourceDPItem", "DomainElement", base.GetChildByType<ControlInfoNode>().DataSourceFrom, ((Entity)base.GetChildByType<ControlInfoNode>().ItemCategory.GetKBObject(base.Model)).Name, oDomain, base.GetChildByType<ControlInfoNode>().DataProvider.GetKBObject(base.Model) as DataProvider, "MatchCount", "Iterator"));
			return variables;
		}

		// False when there is no ControlInfoNode child; true only for a dynamic combobox whose
		// settings ask for the match-count variable.
		private bool ShouldGenerateMatchCountVariable()
		{
			var ctrlInfo = base.GetChildByType<ControlInfoNode>();
			if (ctrlInfo == null)
				return false;
			return ctrlInfo.LanviRaControlType == LanviRaControlTypes.DynamicCombobox && ctrlInfo.DynamicCombo.GenerateMatchCountVariable;
		}

		// Same rule as the match-count check, but driven by the iterator flag.
		private bool ShouldGenerateIteratorVariable()
		{
			var ctrlInfo = base.GetChildByType<ControlInfoNode>();
			if (ctrlInfo == null)
				return false;
			return ctrlInfo.LanviRaControlType == LanviRaControlTypes.DynamicCombobox && ctrlInfo.DynamicCombo.GenerateIteratorVariable;
		}

		// True only when the node sits under a GridNode, runtime column selection is allowed, and
		// the grid helper agrees that the grid can generate a runtime selector.
		private bool NeedsIsVisibleVariable()
		{
			GridNode grid = base.GetParent<GridNode>();
			if (grid != null)
				if (AllowRuntimeColumnSelection)
					return GridHelper.CanGenerateRuntimeSelector(grid);
			return false;
		}

		public string GetColumnFiltersSectionControlName()
		{
			return GetNodeControlName(this, "ColumnsFilterSection");
		}

		// A node nested under a grid that does not list it in GridSDTVariables yields null, not
		// the grid.
		public BaseGridNode GetBaseGridNodeIfInsideGrid()
		{
			BaseGridNode baseGridNode = base.GetParent<BaseGridNode>();
			if (baseGridNode != null)
			{
				if (baseGridNode.GridSDTVariables.Contains(this))
					return baseGridNode;
			}
			return null;
		}

		// Resolves against the main model. A null reference, an object that cannot be found, and
		// an object that is not an SDT all return null.
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref != null)
			{
				KBObject sdt = objref.GetKBObject(base.GetKBModel().GetMainModel());
				if (sdt != null && sdt is SDT)
					return (SDT)sdt;
			}
			return null;
		}

		public string GetVariableSDT()
		{
			// A node with no parent cannot be placed in a grid or layout content, so it is
			// reported by Field name instead of resolving to a name.
			BaseDesignerNode baseNode = (BaseDesignerNode)this.GetParent();
			if (baseNode == null)
				throw new WebPanelDesignerException(string.Format(Messages.InvalidSDTVariableMissingGridOrLayoutContent, this.Field));
			return GetVariableSDT(baseNode);
		}

		// Recursive. An SDT grid returns its own variable name, and a non-SDT grid defers to its
		// parent. An attributes node with an empty Level returns its variable name, and one with a
		// Level defers to its parent. A layout content with an SDT returns its name. Anything
		// else, including a null parent reached by recursion, gives an empty string. For example,
		// attributes with Level "Items" inside an SDT grid resolve to the grid's name.
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode is BaseGridNode)
			{
				BaseGridNode grid = baseDesignerNode as BaseGridNode;
				if (grid.IsSDTGrid)
					return grid.SDTVariableName;
				return GetVariableSDT((BaseDesignerNode)grid.GetParent());
			}
			if (baseDesignerNode is AttributesNode)
			{
				AttributesNode attributes = baseDesignerNode as AttributesNode;
				if (string.IsNullOrEmpty(attributes.Level))
					return attributes.SDTVariableName;
				return GetVariableSDT((BaseDesignerNode)baseDesignerNode.GetParent());
			}
			if (baseDesignerNode is LayoutContentNode)
			{
				LayoutContentNode lc = baseDesignerNode as LayoutContentNode;
				if (lc.SDT != null)
					return lc.SDTVariableName;
			}
			return string.Empty;
		}

		// Finds the SDT reference and level of the nearest enclosing SDT source. At the root it
		// returns null with an empty level.
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.GetParent() == null)
			{
				levelSDT = string.Empty;
				return null;
			}
			// A column's grid is two levels up, above the GridColumnsNode.
			if (node.GetParent() is GridColumnsNode)
			{
				BaseGridNode grid = node.GetParent().GetParent() as BaseGridNode;
				levelSDT = grid.Level;
				return grid.SDT;
			}
			if (node.GetParent() is AttributesNode)
			{
				AttributesNode att = node.GetParent() as AttributesNode;
				// An attributes node with its own SDT wins over any enclosing grid.
				if (att.SDT != null)
				{
					levelSDT = att.Level;
					return att.SDT;
				}
				if (node.GetParent().GetParent() is FreeStyleSectionNode)
				{
					BaseGridNode grid = node.GetParent().GetParent().GetParent() as BaseGridNode;
					levelSDT = grid.Level;
					return grid.SDT;
				}
				if (node.GetParent().GetParent() is LayoutContentNode)
				{
					LayoutContentNode lc = node.GetParent().GetParent() as LayoutContentNode;
					// Layout content with its own SDT is a top-level source, so the level is
					// empty; without one, the grid above the layout content supplies both values.
					if (lc.SDT != null)
					{
						levelSDT = string.Empty;
						return lc.SDT;
					}
					BaseGridNode grid = node.GetParent().GetParent().GetParent() as BaseGridNode;
					levelSDT = grid.Level;
					return grid.SDT;
				}
				// Any other arrangement keeps searching from the parent, so intermediate
				// containers are skipped.
				return GetParentSDTAndLevel((BaseDesignerNode)node.GetParent(), out levelSDT);
			}
			return GetParentSDTAndLevel((BaseDesignerNode)node.GetParent(), out levelSDT);
		}

		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			// Delegates to the contextual-help initialization and writes into the same builder.
			AppendContextualHelpLoadEventInitializationCode(sb);
		}
	}
}
