/*
 * Produces the abstract web form markup, variable definitions and initialization code for a
 * designer node that shows one field of an SDT variable, either in an attribute section or as a
 * grid column. The markup builders fill a property dictionary with invite message, tooltip,
 * alternate text and date picker settings, then pass it to WebLayoutHelper along with the owning
 * SDT variable name. That variable name is found by walking up the designer tree through grids,
 * attribute sections and layout content nodes. GetParentSDTAndLevel walks the same tree to find
 * the SDT reference and its level name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common.CodeParts;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.GridSDTVariablesMemberNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ParseHandlers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Description;
using Jalnora.SELDAZO.WebPanelBuilderGen.Debugging;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects.UDP;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Utils;
using Jalnora.Common.enums;
using Jalnora.SELDAZO.Common.Helpers.TrackingLink;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Exceptions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

	[ControlDef("Variable", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Protected, "{InternalName}_SourceDPItem", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Protected, "{InternalName}_DynamicComboCategoryValue", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Protected, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Protected, "{InternalName}_DynamicComboValues", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Static, MethodVisibilityType_Enum.Protected, "&{InternalName}.CreateItem", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Protected, "GridKey_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Complete, MethodVisibilityType_Enum.Protected, "'{InternalName}_SetValues'", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Protected, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Protected, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Protected, "S_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("RightText", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition,
	IWebFormGenerator, IAbstractWebFormGenerator,
	INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem,
	IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		#region Abstract WebForm Generation

		// Builds the markup for the field outside a grid. The base properties come from
		// GetPropertiesForAttributesSectionVariable, the abstract-only ones are layered on top,
		// and Description becomes the title.
		private string GetAbstractWebFormForAttributesSection(string labelPosition, string labelWidth)
		{
			var properties = new Dictionary<string, object>();
			string baseVariableProperties = string.Empty;
			string title = Description;

			GetPropertiesForAttributesSectionVariable(out properties, out baseVariableProperties);

			AppendAbstractSpecificProperties(properties, labelPosition, labelWidth);

			// The leading space keeps the class apart from those already in the string, so a
			// string holding "X" becomes "X Attribute_Required".
			if (Required)
				baseVariableProperties += " Attribute_Required";
			return WebLayoutHelper.Variable(GetVariableSDT(), baseVariableProperties, title, null, properties);
		}

		// Invite message and maximum lines matter only for editable fields, so read-only fields
		// skip both. A MaxNumbersOfLines of zero or less also leaves that key out.
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties, string labelPosition, string labelWidth)
		{
			//If SDTVariable is readonly inviteMessage is not necessary
			if	(!Readonly && !string.IsNullOrEmpty(InviteMessage))
			{
				properties["inviteMessage"] = InviteMessage;
			}

			if	(!Readonly && MaxNumbersOfLines > 0)
			{
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;
			}

			WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, properties);

			if	(!string.IsNullOrEmpty(Tooltip))
			{
				// Add, unlike the indexer used for the other keys, throws if "title" is already
				// present, so the dictionary coming in must not hold that key.
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}

			if	(!string.IsNullOrEmpty(AlternateText))
			{
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
			}

			AppendDatePickerProperties(properties);
		}

		// Builds the markup for the field as a grid column. ColumnClass is the enclosing
		// GridNode's responsive classes for the four screen sizes, trimmed at the end and prefixed
		// with one space. ColVisible carries Visible.
		private string GetAbstractWebFormForGrid()
		{
			var properties = new Dictionary<string, object>();
			string baseVariableProperties;

			GetPropertiesForGridVariable(out properties, out baseVariableProperties);
			properties["ColumnClass"] = " " + WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>(), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).TrimEnd();
			properties["ColVisible"] = Visible;
			if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);

			if (!string.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			if (!string.IsNullOrEmpty(AlternateText))
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
			AppendDatePickerProperties(properties);

			// The column title gets " *" only for an editable required field; Description "Amount"
			// with Required set and Readonly clear gives "Amount *".
			return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), baseVariableProperties, String.Format("{0}{1}", Description, !Readonly && Required ? " *" : ""), null, properties);
		}

		// Looks up the bound SDT item by FieldSpecifier. A date-based item with DatePicker off
		// gets USE_DATEPICKER false; every other case gets FLAT_DATEPICKER set to DisplayFlat.
		// Both keys go in with Add, so a second call on the same dictionary throws.
		private void AppendDatePickerProperties(Dictionary<string, object> properties)
		{
			SDTItem sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
			// BasedOn is tested first, so an item with no BasedOn goes straight to the
			// FLAT_DATEPICKER branch.
			if (sdtItem.BasedOn != null && IsDateVariable(sdtItem.BasedOn, FormDesignerPart.Model) && !DatePicker)
			{
				if (IsInsideParentType<GridColumnsNode>())
					properties.Add("USE_DATEPICKER", false);
				else
					properties.Add("USE_DATEPICKER", false);
			}
			else
			{
				if (IsInsideParentType<GridColumnsNode>())
					properties.Add("FLAT_DATEPICKER", this.DisplayFlat);
				else
					properties.Add("FLAT_DATEPICKER", this.DisplayFlat);
			}
		}


		#endregion


		#region IVariablesGenerator

		// Copies the properties of the SDT item named by FieldSpecifier onto the given variable.
		// The lookup uses GetItemByName with an as cast, so a name that does not resolve to an
		// SDTItem passes null on.
		public void DefineVariableBasedOnSDTITem(Variable var)
		{
			SDTItem sdtItem = GetSDTFromReference(this.SDT).GetItemByName(FieldSpecifier) as SDTItem;
			NodesHelper.InitVariablePropertiesBySDTItem(var, sdtItem);
		}

		#endregion

		#region IVariablesDefinitionGenerator
		// Returns the value-list variable definitions needed when the field uses a dynamic combo,
		// toggle or suggest control, and an empty sequence otherwise. The enumerated domain found
		// from TypeInfo is passed through with the ControlInfoNode child's data source, item
		// category name and data provider. Union drops definitions that compare equal.
		public IEnumerable<LanviRa.Utils.VariableDefinition> GetVariables()
		{
			var result = Enumerable.Empty<LanviRa.Utils.VariableDefinition>();
			Domain emptyEnumeratedDomainObj;
			EDBTypeHelper.IsBasedOnEnumeratedDomain(TypeInfo, out emptyEnumeratedDomainObj);

			if (HasDynamicComboboxLanviRaControlType() ||
				HasToggleLanviRaControlType() ||
				HasSuggestLanviRaControlType())
			{
				result = result.Union(
					LanviRaExtendedControlsHelper.GetExtendedControlValuesVariableDefinitions(Model,
				   "SELDAZODynamicComboValue",
				   "SELDAZODynamicComboValues",
				   "SELDAZODynamicComboCategoryValue",
			   	   "SELDAZODynamicComboSourceDPItem",
				   "DomainElement",
				   GetChildByType<ControlInfoNode>().DataSourceFrom,
				   GetChildByType<ControlInfoNode>().ItemCategory.GetKBObject(Model).Name,
				   emptyEnumeratedDomainObj,
				   GetChildByType<ControlInfoNode>().DataProvider.GetKBObject(Model) as DataProvider));
			}
			return result;
		}


		// Yields one char(1) variable based on StringBoolType when the node's visibility can be
		// chosen at run time, and nothing otherwise. Its code name is "IsVisibleSDTVar_" followed
		// by the internal name passed through UtilsNode.TrimEnd with 8, then sanitized.
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varParts)
		{
			if(NeedsIsVisibleVariable())
			{
				yield return new FormVariable(varParts.Model, @"Jalnora.Genexus.Common.Variable"){ 
					OrigName=@"S", GeneratedType=@"char(1)", CodeName=(String)WebPanelGenerationHelper.SanitizeVariableName(@"IsVisibleSDTVar_" + UtilsNode.TrimEnd(this.InternalName(),8)), TheBasedOn=@"StringBoolType", TheBasedOnModal=false, Description=@"Is_Visible_SDT"};
			}
			yield break;
		}

		// True only inside a GridNode with AllowRuntimeColumnSelection set; outside a grid the
		// property has no effect here.
		private bool NeedsIsVisibleVariable()
		{
			GridNode gridNode = GetParent<GridNode>();
			if (gridNode != null)
			{
				if (AllowRuntimeColumnSelection)
				{
					return true;
				}
			}
			return false;
		}
		#endregion


		#region IGridSDTVariableNode Members

		public string GetColumnFiltersSectionControlName()
		{
			 return WebPanelGenerationHelper.SanitizeVariableName(this, "ColumnsFilterSection");
		}

		// Returns the enclosing BaseGridNode only when this node is listed in its
		// GridSDTVariables. A node that is merely nested under a grid gets null.
		public BaseGridNode GetBaseGridNodeIfInsideGrid()
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			if (gridNode != null)
			{
				if (gridNode.GridSDTVariables.Contains(this))
				{
					 return gridNode;
				}
			}
			return null;
		}
		#endregion

		#region SDTVariable methods

		// Returns the SDT the reference points to. It yields null when the reference is null or
		// points to another kind of object, so callers must handle null.
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			KBObject kbObj;

			if (objref == null)
			{
				return null;
			}

			kbObj = objref.KBObject;
			if (kbObj is SDT)
			{
				return (SDT)kbObj;
			}
			return null;
		}

		// Resolves the SDT variable name from the nearest designer ancestor. With no such ancestor
		// the node is misplaced, and the exception names Field.
		public string GetVariableSDT()
		{
			BaseDesignerNode node = GetParentBaseDesignerNode(this) as BaseDesignerNode;
			if (node == null)
				throw new WebPanelDesignerException(CommonMessages.Variable_invalid_placement(Field));
			
			return GetVariableSDT(node);
		}

		// Recurses upward until a node names a variable. A row grid defers to its own parent, and
		// any other grid returns its variable name. An attributes node returns its Variable, or
		// defers upward when that is empty. A layout content node returns its variable's name if
		// set. Anything else yields an empty string instead of climbing further.
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			BaseGridNode gridNode = baseDesignerNode as BaseGridNode;

			if (gridNode != null)
				if (UtilsNode.IsRowGrid(gridNode))
					return GetVariableSDT(GetParentBaseDesignerNode(gridNode) as BaseDesignerNode);
				else
					return gridNode.Variable.Name;

			AttributesNode attributesNode = baseDesignerNode as AttributesNode;
			if (attributesNode != null)
			{
				if (!string.IsNullOrEmpty(attributesNode.Variable))
					return attributesNode.Variable;
				else
					return GetVariableSDT(GetParentBaseDesignerNode(attributesNode) as BaseDesignerNode);
			}
			
			LayoutContentNode layoutContentNode = baseDesignerNode as LayoutContentNode;
			if (layoutContentNode != null)
			{
				if(layoutContentNode.Variable != null)
					return layoutContentNode.Variable.Name; 
			}
			return String.Empty;
		}

		/// <summary>
		/// Obtains the parent SDT and int he out variable, the name of the level SDT
		/// </summary>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			// The search ends at the root with an empty level name and a null reference.
			if (node.Parent == null)
			{
				levelSDT = string.Empty;
				return null;
			}

			// Under grid columns, the grid two levels up supplies both the SDT and the level name.
			if (node.Parent is GridColumnsNode)
			{
				BaseGridNode gridNode = node.Parent.Parent as BaseGridNode;

				levelSDT = gridNode.Variable.Name;

				return gridNode.SDT;
			}

			// Parents that are not attribute sections are skipped by continuing the search from
			// them.
			if (!(node.Parent is AttributesNode))
			{
				return GetParentSDTAndLevel((BaseDesignerNode)node.Parent, out levelSDT);
			}

			AttributesNode nodeAttr = node.Parent as AttributesNode;
			// An attributes node with its own SDT supplies it, with its Variable as the level
			// name.
			if(nodeAttr.SDT != null)
			{
				levelSDT = nodeAttr.Variable;
				return nodeAttr.SDT; 
			}

			// An attributes node without an SDT inside a free style section takes both values from
			// the grid above that section.
			if (node.Parent.Parent is FreeStyleSectionNode)
			{
				BaseGridNode freeStyleGridNode = node.Parent.Parent.Parent as BaseGridNode;

				levelSDT = freeStyleGridNode.Variable.Name;

				return freeStyleGridNode.SDT;
			}

			// Inside layout content, the layout's own SDT wins with an empty level name. Without
			// one, the grid above the layout supplies the SDT and level.
			if (node.Parent.Parent is LayoutContentNode)
			{
				LayoutContentNode layoutContentNode = node.Parent.Parent as LayoutContentNode;

				if (layoutContentNode.SDT == null)
				{
					BaseGridNode layoutGridNode = node.Parent.Parent.Parent as BaseGridNode;

					levelSDT = layoutGridNode.Variable.Name;

					return layoutGridNode.SDT;
				}

				levelSDT = string.Empty;
				return layoutContentNode.SDT;
			}

			// Any other attributes node without an SDT continues the search from its parent.
			return GetParentSDTAndLevel((BaseDesignerNode)node.Parent, out levelSDT);
		}
		#endregion

		#region IMethodsGenerator Members

		// The grid type and grid node are not used; only the contextual help load code is
		// appended.
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			AppendContextualHelpLoadEventInitializationCode(sb);
		}

		private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
		{
            // Load code for the context help control is emitted only for the unified web form
            // generator, and only when a help value is set.
            if ((Model.GetChildByType<WebFormNode>() as WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.GxUnifiedWebForm)
            {
                if (!string.IsNullOrEmpty(ContextualHelpValue))
                {
                    AppendContextHelpUserControlLoadCode(sb);
                }
            }
		}

		#endregion


		#region Methods

		// Appends visibility, contextual help and control info initialization to one builder, so
		// the generated code keeps that order.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendVisibilityInitializationCode(sb);
			

			AppendContextualHelpInitializationCode(sb);

			AppendControlInfoInitialization(sb);
		}
		#endregion
	}
}
