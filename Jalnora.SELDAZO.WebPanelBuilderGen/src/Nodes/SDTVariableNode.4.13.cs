/*
 * SDTVariableNode is a designer node for one field of an SDT variable, and it produces that
 * field's abstract web form markup and the variables it needs. GetAbstractWebForm picks
 * grid-column or attributes-section rendering from the node's parent. Both paths fill a property
 * dictionary with invite message, tooltip, alt text and date picker flags, then pass it to
 * WebLayoutHelper together with the SDT variable name. GetVariableSDT finds that name by walking
 * up the designer tree. The two GetVariables overloads add variable definitions for extended
 * controls and the row-selection and selection-summary variables.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using LanviRa.Utils;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Types_Aliases;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Structure;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Parts.WinForms;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef, VariableDef and MethodDef templates fill in the {InternalName} placeholder.
	// For example, an InternalName of Customer gives the control SDTVar_Customer and the variable
	// GridKey_Customer.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons),
		InternalNameVisible = false,
		InternalNameDescription = "Name",
		CaptionProperties = "SDT:Field",
		ImageProperties = "ElementRelativePosition:Visible:Required")]
		
	[ControlDef("Variable", ControlType.Other, ControlVisibilityType.Excluded, @"SDTVar_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType.Other, ControlVisibilityType.Excluded, @"TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType.Other, ControlVisibilityType.Excluded, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("LeftText", ControlType.Other, ControlVisibilityType.Excluded, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType.Other, ControlVisibilityType.Excluded, "{InternalName}_var_RightText", true)]
	[ControlDef("Label", ControlType.Other, ControlVisibilityType.Excluded, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType.Other, ControlVisibilityType.Excluded, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType.Other, ControlVisibilityType.Excluded, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("TableContainer", ControlType.Other, ControlVisibilityType.Excluded, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType.Other, ControlVisibilityType.Excluded, "{InternalName}_GridSettingsContainer", true)]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
	[VariableDef("GridKeySDT", VariableVisibilityType.Implicit, @"GridKey_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType.Implicit, @"S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType.Implicit, @"SelectionSummary_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType.Implicit, @"IsVisibleSDTVar_{InternalName}", true)]
	// Variables added for SELDAZO Tools Dynamic Combo
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType.Implicit, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType.Implicit, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType.Implicit, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType.Implicit, "{InternalName}_SourceDPItem", true)]
	[VariableDef("MatchCount", VariableVisibilityType.Implicit, "{InternalName}_MatchCount", true)]
	[VariableDef("Iterator", VariableVisibilityType.Implicit, "{InternalName}_Iterator", true)]

	[MethodDef("LanviRaDynamicComboSetValues", MethodType.Procedure, MethodVisibilityType.Implicit, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType.Function, MethodVisibilityType.Implicit, "&{InternalName}.CreateItem", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// Only a parent that is a GridColumnsNode leads to grid-column markup. Any other parent,
		// including null, falls through to the attributes-section path.
		public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
		{
			var parent = this.GetParent<BaseDesignerNode>();
			if (parent is GridColumnsNode)
			{
				return GetAbstractWebFormForGrid();
			}

			// No grid - normal SDT
			return GetAbstractWebFormForAttributesSection(labelPosition, labelWidth);
		}

		// Passes null label position and width, so SetLabelPositionProperty gets no layout values
		// from this overload.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			return GetAbstractWebForm(webFormPart, null, null);
		}

		// GetPropertiesForAttributesSectionVariable supplies the base dictionary and resource
		// class, and AppendAbstractSpecificProperties then adds to them. The order matters because
		// the later step uses Add for some keys.
		private string GetAbstractWebFormForAttributesSection(string labelPosition, string labelWidth)
		{
			Dictionary<string, object> properties;
			string resourceName;
			string description;
			GetPropertiesForAttributesSectionVariable(out properties, out resourceName);
			AppendAbstractSpecificProperties(properties, labelPosition, labelWidth);
			// A required field gets an extra class, so a resource name "X" becomes "X
			// Attribute_Required".
			if (this.Required)
			{
				resourceName = resourceName + " Attribute_Required";
			}

			description = this.Description;
			return WebLayoutHelper.Variable(GetVariableSDT(), resourceName, description, null, properties);
		}

		// The invite message and line limit are emitted only for editable fields, and a
		// MaxNumbersOfLines of zero or less is left out. "title" is added with Add, which throws
		// if the base dictionary already holds that key, while "alt" uses the indexer and
		// overwrites.
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties, string labelPosition, string labelWidth)
		{
			if (!this.Readonly)
			{
				if (!string.IsNullOrEmpty(this.InviteMessage))
				{
					// The invite message goes in unescaped under "inviteMessage". The grid path
					// instead runs it through ParseQuotesInText under the key "invitemsg".
					properties["inviteMessage"] = this.InviteMessage;
				}

				if (this.MaxNumbersOfLines > 0)
				{
					properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;
				}
			}

			WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, properties);
			if (!string.IsNullOrEmpty(Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}

			if (!string.IsNullOrEmpty(AlternateText))
			{
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
			}

			AppendDatePickerProperties(properties);
		}

		// Starts from GetPropertiesForGridVariable, then adds column-specific keys before the
		// shared tooltip, alt and date picker handling.
		private string GetAbstractWebFormForGrid()
		{
			Dictionary<string, object> properties;
			string resourceName;
			GetPropertiesForGridVariable(out properties, out resourceName);

			// The responsive classes come from the enclosing GridNode and the four ShowIn flags. A
			// leading space is prepended to the class string.
			properties["ColumnClass"] = " " + WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>(), false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			// A hidden column is still emitted, with its visibility carried in ColVisible rather
			// than by leaving it out.
			properties["ColVisible"] = this.Visible;
			if (!Readonly)
			{
				if (!String.IsNullOrEmpty(this.InviteMessage))
				{
					properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
				}
			}

			if (!String.IsNullOrEmpty(this.Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			}

			if (!String.IsNullOrEmpty(AlternateText))
			{
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
			}

			AppendDatePickerProperties(properties);

			// The column caption is Description with " *" only when the field is editable and
			// required. With Description "Name", Required true and Readonly false the caption is
			// "Name *"; a read-only required field shows just "Name".
			return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), resourceName, string.Format("{0}{1}", Description, (!Readonly) && this.Required ? " *" : ""), null, properties);
		}

		// Looks up the SDT item named by FieldSpecifier. If that item is based on a date type and
		// DatePicker is off, only USE_DATEPICKER=false is written and the method returns, so
		// FLAT_DATEPICKER is left out. Otherwise FLAT_DATEPICKER carries DisplayFlat. Both keys
		// are added with Add, so the method can run only once per dictionary.
		private void AppendDatePickerProperties(Dictionary<string, object> properties)
		{
			SDTItem sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);

			if (sdtItem.BasedOn != null && IsDateVariable(sdtItem.BasedOn, FormDesignerPart.Model) && !this.DatePicker)
			{
				if (!IsInsideParentType<GridColumnsNode>())
				{
					properties.Add("USE_DATEPICKER", false);
				}
				else
				{
					properties.Add("USE_DATEPICKER", false);
				}
				return;
			}

			if (!IsInsideParentType<GridColumnsNode>())
			{
				properties.Add("FLAT_DATEPICKER", this.DisplayFlat);
			}
			else
			{
				properties.Add("FLAT_DATEPICKER", this.DisplayFlat);
			}
		}

		// Resolves the field's SDT item by FieldSpecifier, casts it to SDTItem and lets
		// DefineVariableFromSDTItem shape var from it.
		public void DefineVariableBasedOnSDTITem(Variable var)
		{
			SDTItem sdtItem = (SDTItem)GetSDTFromReference(this.SDT).GetItemByFieldSpecifier(this.FieldSpecifier);
			DefineVariableFromSDTItem(var, sdtItem);
		}


		// Returns an empty sequence unless the control type is dynamic combobox, toggle or
		// suggest. IsBasedOnEnumeratedDomain fills domain through its out parameter, and its
		// boolean result is not used.
		public IEnumerable<VariableDefinition> GetVariables()
		{
			IEnumerable<VariableDefinition> result = Enumerable.Empty<VariableDefinition>();
			Domain domain;
			EDBTypeHelper.IsBasedOnEnumeratedDomain(TypeInfo, out domain);
			if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType() || HasSuggestLanviRaControlType())
			{
				// The names passed here match the VariableDef entries on the class. The
				// ControlInfoNode child, its ItemCategory and its DataProvider are all
				// dereferenced, so they must exist for these control types. Union drops duplicate
				// definitions.
				result = result.Union(Jalnora.SELDAZO.Common.Helpers.LanviRaExtendedControlsHelper.GetExtendedControlValuesVariableDefinitions(this.Model,
					this.GetChildByType<ControlInfoNode>(), "SELDAZODynamicComboValue", "SELDAZODynamicComboValues", "SELDAZODynamicComboCategoryValue", "SELDAZODynamicComboSourceDPItem", "DomainElement",
					this.GetChildByType<ControlInfoNode>().DataSourceFrom, this.GetChildByType<ControlInfoNode>().ItemCategory.GetKBObject(this.Model).Name, domain, this.GetChildByType<ControlInfoNode>().DataProvider.GetKBObject(this.Model) as DataProvider, "MatchCount", "Iterator"));
			}
			return result;
		}

		// Returns false when there is no ControlInfoNode child; otherwise the child decides.
		private bool ShouldGenerateMatchCountVariable()
		{
			ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
			if (controlInfoNode == null)
				return false;
			return controlInfoNode.ShouldGenerateMatchCountVariable();
		

		}

		// Same null guard as the match-count check: no ControlInfoNode child means no iterator
		// variable.
		private bool ShouldGenerateIteratorVariable()
		{
			ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
			if (controlInfoNode == null)
				return false;
			return controlInfoNode.ShouldGenerateIteratorVariable();
		
		}

		// This is a deferred iterator that yields zero, one or two variables. GetVariableSDT, and
		// any exception it throws, runs only when the sequence is enumerated. The row-selection
		// variable uses the LanviRaSelectionList type and the summary variable uses
		// LanviRaSelectionSummary.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			
			if (NeedsRowSelectionVariable)
			{
				yield return new FormVariable(Enum.GetName(typeof(LanviRaExtendedControlsHelper.SELDAZODynamicComboSDTVariableNames),
					LanviRaExtendedControlsHelper.SELDAZODynamicComboSDTVariableNames.RowSelectionVariable),
					new Jalnora.Genexus.Common.Types_Aliases.SDT("LanviRaSelectionList", varPart.Model), GetVariableSDT(), IsOutputParm);
			}

			if (NeedsSummaryVariable)
			{
				yield return new FormVariable(Enum.GetName(typeof(LanviRaExtendedControlsHelper.SELDAZODynamicComboSDTVariableNames),
					LanviRaExtendedControlsHelper.SELDAZODynamicComboSDTVariableNames.SelectionSummaryVariable),
					new Jalnora.Genexus.Common.Types_Aliases.SDT("LanviRaSelectionSummary", varPart.Model), GetVariableSDT(), IsOutputParm);
			}
		}

		// Returns true only for a node inside a GridNode that allows runtime column selection; the
		// grid then has the final say.
		private bool NeedsIsVisibleVariable()
		{
			GridNode parentGrid = this.GetParent<GridNode>();
			if (parentGrid != null && this.AllowRuntimeColumnSelection) //hide column at runtime
				return parentGrid.NeedsIsVisibleVariable();
			return false;
		}

		// The format string just returns the ColumnsFilterSection control name unchanged.
		public string GetColumnFiltersSectionControlName()
		{
			return string.Format("{0}", GetControlName("ColumnsFilterSection"));
		}

		// Being under a grid is not enough: the grid must also list this node in GridSDTVariables,
		// or the result is null.
		public BaseGridNode GetBaseGridNodeIfInsideGrid()
		{

			var parentGrid = this.GetParent<BaseGridNode>();
			if (parentGrid != null && parentGrid.GridSDTVariables.Contains(this))
			{
				return parentGrid;
			}
			return null;
		}

		// A null reference yields null without lookup. Otherwise the object is resolved against
		// the model of the KBObject above the parent entity anchor, and any object that is not an
		// SDT also yields null.
		public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
		{
			Jalnora.Architecture.Common.Objects.KBObject tmp = null;
			if ((object)objref != null) // Should be FALSE for default SDT/Object(SDT) properties
				tmp = (KBObject)objref.GetObject(((KBObject)this.GetMyParentEntityAnchor().GetParent(typeof(KBObject))).Model);
			if (tmp != null && tmp is Jalnora.Genexus.Common.Objects.SDT)
				return (Jalnora.Genexus.Common.Objects.SDT)tmp;

			return null;
		}

		// A node with no designer parent cannot be placed, so it throws with the field name
		// instead of returning empty.
		public string GetVariableSDT()
		{
			BaseDesignerNode parent = (BaseDesignerNode)this.GetParent<BaseDesignerNode>();
			if (parent == null)
				throw new WebPanelDesignerException(WebPanelDesignerResources.SDTMemberNotInsideGrid(this.Field));

			return GetVariableSDT(parent);

		}

		// Walks up the tree recursively. Grids defer to their parent or their first grid SDT
		// variable, attribute sections use their own SDT or their parent's, and a layout content
		// node supplies the background SDT. For example, a field in an attributes section with no
		// SDT, under layout content whose SDT is named X, returns X. A null parent matches no
		// branch and ends the walk with string.Empty.
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{

			if (baseDesignerNode is BaseGridNode)
			{
				var gridNode = baseDesignerNode as BaseGridNode;
				if (!FirstColumnIsRecordKey(gridNode))
				{
					return GetVariableSDT(gridNode.GetParent<BaseDesignerNode>());
				}

				// First() throws if the grid lists no SDT variables. The delegated call restarts
				// the walk from that first variable's own parent.
				return gridNode.GridSDTVariables.First().GetVariableSDT();
			}
			else if (baseDesignerNode is AttributesNode)
			{
				var attributesNode = baseDesignerNode as AttributesNode;
				if (attributesNode.SDT != null && !String.IsNullOrEmpty(attributesNode.SDT.QualifiedName))
				{
					return attributesNode.SDT.GetName(attributesNode.Model);
				}
				else //use parents SDT instead. BaseGridNode
				{
					return GetVariableSDT(attributesNode.GetParent<BaseDesignerNode>());
				}
			}
			else if (baseDesignerNode is LayoutContentNode)
			{//Background SDT
				// Layout content without an SDT falls through to string.Empty rather than
				// continuing upward.
				if (((LayoutContentNode)baseDesignerNode).SDT != null)
					return ((LayoutContentNode)baseDesignerNode).SDT.GetName(((LayoutContentNode)baseDesignerNode).Model);
			}
			return string.Empty;
		}



	}
}
