/*
 * Generates web form markup and variable definitions for a designer node bound to one field of a
 * structured data type, with attributes declaring the controls, variables, methods and icons it
 * can produce. Markup is built in one of two layouts: an attributes section or a grid column. Each
 * starts from a base property set and then adds invite message, tooltip, alt text and date-picker
 * flags. The structure name and the SDT reference with its level both come from walking up to the
 * nearest grid, attributes section or layout content ancestor. Extra variable definitions come
 * from the extended-control helper for dynamic combo, toggle and suggest controls, and from
 * localization children when the type is an enumerated domain.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Linq;

using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Language.Services;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using System.Collections;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Parts.Layout;
using Artech.Common.Controls;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every control, variable and method name template below embeds the {InternalName}
	// placeholder, so the names differ between nodes with different internal names.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
	#region Parts
	[ControlDef("Variable", ControlType_Enum.DesignTimeControl, ControlVisibilityType_Enum.Optional, "SDTVar_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.DesignTimeControl, ControlVisibilityType_Enum.Optional, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.DesignTimeControl, ControlVisibilityType_Enum.Optional, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.DesignTimeControl, ControlVisibilityType_Enum.Optional, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.DesignTimeControl, ControlVisibilityType_Enum.Optional, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.DesignTimeControl, ControlVisibilityType_Enum.Optional, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.DesignTimeControl, ControlVisibilityType_Enum.Optional, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.DesignTimeControl, ControlVisibilityType_Enum.Optional, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.DesignTimeControl, ControlVisibilityType_Enum.Optional, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("Label", ControlType_Enum.DesignTimeControl, ControlVisibilityType_Enum.Optional, "TextBlock_var_{InternalName}", true)]
	#endregion
	#region Vars
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Optional, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Optional, "GridKey_{InternalName}", true)]
	#endregion
	#region Methods
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Private, MethodVisibilityType_Enum.Optional, "&{InternalName}.CreateItem", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Event, MethodVisibilityType_Enum.Optional, "'{InternalName}_SetValues'", true)]
	#endregion
	#region Icons
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
	#endregion
	#region Hidden controlInfo variables

	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Optional, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Optional, "S_{InternalName}", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Optional, "{InternalName}_MatchCount", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Optional, "{InternalName}_Iterator", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Optional, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Optional, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Optional, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Optional, "{InternalName}_SourceDPItem", true)]
	#endregion Hidden controlInfo variables
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IMethodsGenerator, INodeGetDefaultValue, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IVariablesDefinitionGenerator, IStandardGridDataColumn
	{
		#region IAbstractWebFormGenerator Members
		// Delegates to the three-argument overload with null for both the grid-related arguments.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			return GetAbstractWebForm(webFormPart, null, null);
		}

		// Builds the attributes-section variable from the base property set and label string, then
		// adds the editable-only, tooltip, alt and date-picker properties.
		private string GetAbstractWebFormForAttributesSection(string labelPosition, string labelWidth)
		{
			Dictionary<string, object> properties;
			string varLabel;
			GetPropertiesForAttributesSectionVariable(out properties, out varLabel);
			AppendAbstractSpecificProperties(properties, labelPosition, labelWidth);
			// Unlike the grid path, this does not check Readonly, so a read-only required field
			// still gets the suffix; for example a label "Lbl" becomes "Lbl Attribute_Required".
			if (Required)
				varLabel = varLabel + " Attribute_Required";

			return WebLayoutHelper.Variable(GetVariableSDT(), varLabel, Description, null, properties);
		}

		// Invite message and line limit are added only for editable variables, since they affect
		// input only; a MaxNumbersOfLines of zero or less adds nothing.
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties, string labelPosition, string labelWidth)
		{
			if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
				properties["inviteMessage"] = InviteMessage;
			if (!Readonly && MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;
			WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, properties);
			// Dictionary.Add throws ArgumentException if "title" is already present, so the
			// incoming property set must not carry a title; "alt" uses the indexer and overwrites
			// any existing value.
			if (!string.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			if (!string.IsNullOrEmpty(AlternateText))
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
			AppendDatePickerProperties(properties);
		}
		#endregion

		// Builds the grid-column variable; the label gets " *" only when the column is editable
		// and required, so a description "Name" becomes "Name *".
		private string GetAbstractWebFormForGrid()
		{
			Dictionary<string, object> properties;
			string varLabel;
			GetPropertiesForGridVariable(out properties, out varLabel);

			// The leading space separates the responsive classes from whatever precedes them when
			// the value is concatenated.
			properties["ColumnClass"] = " " + WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>(), this, false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			properties["ColVisible"] = Visible;
			if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
			if (!string.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			if (!string.IsNullOrEmpty(AlternateText))
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
			AppendDatePickerProperties(properties);
			return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), varLabel, (Readonly == false && Required == true ? Description + " *" : Description), null, properties);
		}

		// Chooses between two date-picker keys: USE_DATEPICKER=false when the SDT item is based on
		// a date type and DatePicker is off, otherwise FLAT_DATEPICKER set to DisplayFlat; both
		// use Add, so neither key may already exist.
		private void AppendDatePickerProperties(Dictionary<string, object> properties)
		{
			// The item is looked up by FieldSpecifier within the SDT that GetSDTFromReference
			// resolves from the SDT property.
			Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = CommonHelpers.GetSDTItem(this.GetSDTFromReference(SDT), FieldSpecifier); 
			if (sdtItem.BasedOn != null && IsDateVariable(sdtItem.BasedOn, ((KBObjectPart)FormDesignerPart).Model) && DatePicker == false)
			{
				if (!IsInsideParentType<GridColumnsNode>())
					properties.Add("USE_DATEPICKER", false);
				else
					properties.Add("USE_DATEPICKER", false);
			}
			else
			{
				if (!IsInsideParentType<GridColumnsNode>())
					properties.Add("FLAT_DATEPICKER", DisplayFlat);
				else
					properties.Add("FLAT_DATEPICKER", DisplayFlat);
			}
		}

		// Copies the definition of the referenced SDT element onto the given variable; the cast
		// throws if the element at FieldSpecifier is not an SDTItem.
		public void DefineVariableBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
		{
			SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).GetSDTElement(FieldSpecifier); 
			SetVariableFromElement(var, sdtItem);
		}

		// Returns an empty sequence unless the control type is dynamic combo, toggle or suggest;
		// Union drops duplicate definitions.
		public IEnumerable<LanviRa.Utils.VariableDefinition> GetVariables()
		{
			IEnumerable<LanviRa.Utils.VariableDefinition> toReturn = Enumerable.Empty<LanviRa.Utils.VariableDefinition>();

			Domain objDomain; 
			// Only the out domain is used; it is passed on below even when the type is not an
			// enumerated domain.
			EDBTypeHelper.IsBasedOnEnumeratedDomain(this.TypeInfo, out objDomain);

			// The string keys match the VariableDef names declared on the class. A ControlInfoNode
			// child must exist and its item category must resolve to an Entity, because both are
			// dereferenced and cast without checks.
			if (this.HasDynamicComboboxLanviRaControlType() || this.HasToggleLanviRaControlType() || this.HasSuggestLanviRaControlType())
				toReturn = toReturn.Union(LanviRaExtendedControlsHelper.GetExtendedControlValuesVariableDefinitions(
					this.Model,
					this.GetChildByType<ControlInfoNode>(),
					"SELDAZODynamicComboValue",
					"SELDAZODynamicComboValues",
					"SELDAZODynamicComboCategoryValue",
					"SELDAZODynamicComboSourceDPItem",
					"DomainElement",
					this.GetChildByType<ControlInfoNode>().DataSourceFrom,
					((Entity)this.GetChildByType<ControlInfoNode>().ItemCategory.GetKBObject(this.Model)).Name,
					objDomain,
					this.GetChildByType<ControlInfoNode>().DataProvider.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.DataProvider,
					"MatchCount",
					"Iterator"));

			return toReturn;
		}

		// A match-count variable applies only to the multiple-selection dynamic combo use case,
		// and never when there is no ControlInfoNode child.
		private bool ShouldGenerateMatchCountVariable()
		{
			var controlInfo = GetChildByType<Jalnora.SELDAZO.Common.Nodes.ControlInfoNode>();
			if (controlInfo == null)
				return false;

			return controlInfo.UseCase == Jalnora.SELDAZO.Common.Helpers.LanviRaExtendedControlsHelper.DYNAMIC_COMBO_USE_CASE_MULTIPLE;
		}

		// Same as the match-count rule, but also requires direct data preload to be disabled in
		// the model.
		private bool ShouldGenerateIteratorVariable()
		{
			var controlInfo = GetChildByType<Jalnora.SELDAZO.Common.Nodes.ControlInfoNode>();
			if (controlInfo == null)
				return false;

			return controlInfo.UseCase == Jalnora.SELDAZO.Common.Helpers.LanviRaExtendedControlsHelper.DYNAMIC_COMBO_USE_CASE_MULTIPLE &&
				SELDAZOPatternsHelper.DirectDataPreloadEnabled(Model) == false;
		}

		// Produces no form variables for types not based on an enumerated domain or for read-only
		// nodes. Otherwise it adds one VARCHAR variable, plus the pattern variables of each
		// localization child that references a KB object.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Domain objDomain;
			EDBTypeHelper.IsBasedOnEnumeratedDomain(TypeInfo, out objDomain);
			if (objDomain == null)
				return new FormVariable[0];

			if (Readonly)
				return new FormVariable[0];

			List<FormVariable> list = new List<FormVariable>();
			list.Add(new FormVariable(GetFormVariableTagName(), CommonHelpers.GetFormVariableType(varPart, Jalnora.Genexus.Common.eDBType.VARCHAR)));

			if (GetChildByType<LocalizationRootNode>() != null)
			{
				foreach (var node in GetChildByType<LocalizationRootNode>().Children.Where(n =>
						n.KBObjectReferenceProperty == LocalizationReferenceProperty.KBObjectReference))
				{
					var pattern = node.GetFormPatternWrapper(Model);
					// Each pattern variable is typed from the referenced KB object's type
					// descriptor, not from this node's type.
					list.AddRange(pattern.GetVariableDefinition(new Dictionary<string, object>() { { "Node", node } }).Select(v => new FormVariable(v.Name, CommonHelpers.GetFormVariableType(varPart, node.BasedToKBObject.TypeDescriptor().ToEDBType()))));
				}
			}
			
			return list.ToArray();
		}

		// Only columns in a grid can need an is-visible variable; a combined grid ancestor takes
		// precedence over a plain grid.
		private bool NeedsIsVisibleVariable()
		{
			ITabNode tab;
			if (IsInsideParentType<GridColumnsNode>())
				if (IsInsideParentType<CombinedGridNode>())
					tab = GetParent<CombinedGridNode>();
				else
					tab = GetParent<GridNode>();
			else
				tab = null;

			// Requires both runtime column selection and another sibling column in that grid;
			// otherwise the result is false.
			if (tab != null && AllowRuntimeColumnSelection)
				return NodeHasSiblingNode(tab);

			return false;
		}

		// Returns null when the node is not an SDT variable of an enclosing grid, or when the grid
		// has no ColumnsFilterSection property.
		public string GetColumnFiltersSectionControlName()
		{
			var baseGridNode = GetBaseGridNodeIfInsideGrid();
			if (baseGridNode == null)
				return null;

			return baseGridNode.GetProperty<string>("ColumnsFilterSection", null);
		}

		// The nearest BaseGridNode ancestor counts only if it lists this node among its
		// GridSDTVariables; being nested under a grid is not enough.
		public BaseGridNode GetBaseGridNodeIfInsideGrid()
		{
			var baseGridNode = GetParent<BaseGridNode>();
			if (baseGridNode == null)
				return null;

			if (baseGridNode.GridSDTVariables.Contains(this))
				return baseGridNode;

			return null;
		}

		// Returns null for a null reference, for an object that does not resolve in the form
		// designer's model, or for an object that is not an SDT.
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref == null)
				return null;

			KBObject sdt = objref.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model);
			if (sdt == null)
				return null;

			if (sdt is SDT)
				return (SDT)sdt;

			return null;
		}

		public string GetVariableSDT()
		{
			// A node outside any layout content is an error, reported with the field name.
			BaseDesignerNode parent = (BaseDesignerNode)GetParent<LayoutContentNode>();
			if (parent == null)
				throw new WebPanelDesignerException(string.Format(Resources.WP_VariableOutsideLayout, Field));

			// The nearest enclosing attributes section or grid, when there is one, decides the structure.
			AttributesNode attributesNode = GetParent<AttributesNode>();
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			// The nearer ancestor wins. An attributes section inside the grid selects the section;
			// a grid inside an attributes section selects the grid, because the section's own grid
			// ancestor differs from it.
			if (gridNode != null && (attributesNode == null || attributesNode.GetParent<BaseGridNode>() != gridNode))
				parent = (BaseDesignerNode)gridNode;
			else if (attributesNode != null)
				parent = (BaseDesignerNode)attributesNode;

			return GetVariableSDT(parent);
		}

		// A grid defers to its own designer-node parent, so a grid inside an attributes section
		// yields that section's Structure. Layout content yields the transaction data provider
		// name, and anything else yields an empty string.
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode is BaseGridNode)
			{
				BaseGridNode gridNode = baseDesignerNode as BaseGridNode;
                
				return GetVariableSDT(gridNode.GetParent<BaseDesignerNode>());
			}
			else if (baseDesignerNode is AttributesNode)
			{
				AttributesNode attributesSectionNode = baseDesignerNode as AttributesNode;
				return attributesSectionNode.Structure;
			}
			else if (baseDesignerNode is LayoutContentNode)
			{
				LayoutContentNode layoutContentNode = baseDesignerNode as LayoutContentNode;
				if (layoutContentNode.TransactionDataProvider != null)
				{
					return layoutContentNode.TransactionDataProvider.Name;
				}
			}
			return string.Empty;
		}

		// Checks ancestors in a fixed order: grid columns, attributes section, free-style section,
		// layout content. Only the first matching kind is tried, so an attributes section with no
		// SDT and no enclosing grid falls through to an empty level and null.
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.GetParent<GridColumnsNode>() != null)
			{
				BaseGridNode gridBase = node.GetParent<BaseGridNode>();
				levelSDT = gridBase.Level;
				return gridBase.SDT;
			}
			else if (node.GetParent<AttributesNode>() != null)
			{
				AttributesNode attributesNode = node.GetParent<AttributesNode>();
				// An attributes section's own SDT reference takes precedence over any grid that
				// encloses it.
				if (attributesNode.SDTReference != null)
				{
					levelSDT = attributesNode.Structure;
					return attributesNode.SDTReference;
				}
				else
				{
					if (node.GetParent<AttributesNode>().GetParent<BaseGridNode>() != null)
					{
						BaseGridNode gridBase = node.GetParent<AttributesNode>().GetParent<BaseGridNode>();
						levelSDT = gridBase.Level;
						return gridBase.SDT;
					}
				}
			}
			else if (node.GetParent<FreeStyleSectionNode>() != null)
			{
				// A free-style section is expected to sit inside a grid, whose SDT and level are
				// used directly.
				BaseGridNode gridNode = node.GetParent<BaseGridNode>();
				levelSDT = gridNode.Level;
				return gridNode.SDT;
			}
			else if (node.GetParent<LayoutContentNode>() != null)
			{
				LayoutContentNode layoutContentNode = node.GetParent<LayoutContentNode>();
				if (layoutContentNode.TransactionDataProvider != null)
				{
					var sdt = layoutContentNode.TransactionDataProvider.Properties.GetPropertyValue<string>(Jalnora.SELDAZO.Common.Constants.TransactionDataProvider.SDT_SELECTOR);
					// The level is the last dotted segment of the selector; for example
					// "Root.Items.Item" gives "Item".
					levelSDT = sdt.Split('.').Last();
					return layoutContentNode.TransactionDataProvider.Properties.GetReferenceValue<KBObjectReference>(Jalnora.SELDAZO.Common.Constants.TransactionDataProvider.SDT_SELECTOR);
				}
			}

			levelSDT = string.Empty;
			return null;
		}

		// Both grid arguments are ignored; only the contextual-help initialization code is
		// appended to the builder.
		public void AppendLoadEventInitializationCode(Jalnora.SELDAZO.Common.Nodes.BaseGridNode.GridType_Enum grid_type, Jalnora.SELDAZO.Common.Nodes.BaseGridNode gridNode, StringBuilder sb)
		{
			AppendContextualHelpLoadEventInitializationCode(sb);
		}
	}
}
