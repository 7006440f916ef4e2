/*
 * Models a designer node bound to one field of an SDT variable, and produces its abstract web form
 * markup, its extra variables and its load-event code. The class attributes declare the controls,
 * variables and methods the node owns, each named from a pattern filled with the node's internal
 * name. Markup goes one of two ways: the attributes-section path or the grid-column path. Both add
 * tooltip, alternate text and date picker settings to a property dictionary before handing it to
 * WebLayoutHelper. The SDT variable name, and the SDT reference and level, are resolved by walking
 * up the node's parent chain, which needs the node to sit under a suitable container.
 */
using System;
using System.Collections.Generic;
using K2BCommons = Jalnora.SELDAZO.Common.Helpers.LanviRaExtendedControlsHelper;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.UserControls;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.K2BPanelInfoGenerationHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.UserControl;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Serialization;
using Artech.Udm.Framework;
using LanviRa.Resources;

using LanviRa.Utils;
using Artech.Genexus.Common.UC;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.WebPanelModelCommons;
using Artech.Common.Framework.Services;
using Artech.Genexus.Common.Helpers;
using Artech.Common.Framework.Properties;
using Artech.Genexus.Common.Objects.Widgets;		
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Widgets;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.UserControls;
using Jalnora.SELDAZO.Common.Helpers.WebComponent;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.ComponentInfo;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each pattern holds an {InternalName} token that is filled with the node's internal name, so
	// a node named Price would get a Variable control named SDTVar_Price and a TableContainer
	// named Table_Container_Price.
	[ControlDef("RightText", ControlType_Enum.Edit, ControlVisibilityType_Enum.Local, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Edit, ControlVisibilityType_Enum.Local, "{InternalName}_var_LeftText", true)]
	[ControlDef("Label", ControlType_Enum.Edit, ControlVisibilityType_Enum.Local, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Edit, ControlVisibilityType_Enum.Local, "SDTVar_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Edit, ControlVisibilityType_Enum.Local, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Edit, ControlVisibilityType_Enum.Local, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Edit, ControlVisibilityType_Enum.Local, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Edit, ControlVisibilityType_Enum.Local, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Edit, ControlVisibilityType_Enum.Local, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Edit, ControlVisibilityType_Enum.Local, "TextBlock_var_Required_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof (Icons),
		InternalNameVisible = false, InternalNameDescription = "Name",
		CaptionProperties = "SDT:Field")]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Local, "{InternalName}_SourceDPItem", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Local, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Local, "GridKey_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Local, "S_{InternalName}", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Local, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Local, "SelectionSummary_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "&{InternalName}.CreateItem", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Local, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Local, "{InternalName}_DynamicComboCategoryValue", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local, "'{InternalName}_SetValues'", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator,
		INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem,
		IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
	{
		#region Abstract
		// Builds the markup for the node when it sits in an attributes section. It takes the
		// property set and CSS base name from GetPropertiesForAttributesSectionVariable and adds
		// the common properties. It then passes the SDT variable name from GetVariableSDT, which
		// throws if the node has no parent.
		private string GetAbstractWebFormForAttributesSection()
		{
			Dictionary<string, object> properties = null;
			string baseName = null;
			
			GetPropertiesForAttributesSectionVariable(out properties, out baseName);
			AppendAbstractSpecificProperties(properties);

			// A required field gets a second class, so a base name of "Attribute" becomes
			// "Attribute Attribute_Required".
			if (Required)
				baseName = baseName + " Attribute_Required";
			return Common.Helpers.WebLayoutHelper.Variable(GetVariableSDT(), baseName, Description, null, properties);
		}

		// Changes the caller's dictionary in place. Invite message and line count only matter for
		// editable fields, so read-only nodes skip them.
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			if (!this.Readonly && !string.IsNullOrEmpty(this.InviteMessage))
				properties["inviteMessage"] = InviteMessage;
		
			if (!this.Readonly && this.MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;
			
			// The inline label is turned off when there is no description, or when the description
			// is rendered as a separate control.
			if (string.IsNullOrEmpty(this.Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
			{
				properties["labelPosition"] = "None";
			}
			
			// Add throws if "title" is already in the dictionary, unlike the indexer assignments
			// around it, which overwrite.
			if (!string.IsNullOrEmpty(Tooltip))
				properties.Add("title", Common.Helpers.WebLayoutHelper.ParseQuotesInText(Tooltip));

			if (!string.IsNullOrEmpty(AlternateText))
				properties["alt"] = Common.Helpers.WebLayoutHelper.ParseQuotesInText(AlternateText);				

			AppendDatePickerProperties(properties);
		}

		#endregion

		#region grid

		// Builds the markup for the node as a grid column. It expects a GridNode ancestor, because
		// that grid supplies the column used to work out the responsive visibility classes.
		private string GetAbstractWebFormForGrid()
		{
			Dictionary<string, object> properties = null;
			string variableName = null;
			
			GetPropertiesForGridVariable(out properties, out variableName);

			// The class list starts with a space so that it can be joined to the column classes
			// that are already present.
			properties["ColumnClass"] = " " +
										Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(
											GetParent<GridNode>().GetColumn(this),
											shouldHideXs: false, 
											showInExtraSmall: ShowInExtraSmall, 
											showInSmall: ShowInSmall, 
											showInMedium: ShowInMedium, 
											showInLarge: ShowInLarge);

			properties["ColVisible"] = Visible;

			if (!string.IsNullOrEmpty(InviteMessage) && !Readonly)
				properties["invitemsg"] = Common.Helpers.WebLayoutHelper.ParseQuotesInText(InviteMessage);

			if (!string.IsNullOrEmpty(Tooltip))
				properties.Add("title", Common.Helpers.WebLayoutHelper.ParseQuotesInText(Tooltip));

			if (!string.IsNullOrEmpty(AlternateText))
				properties["alt"] = Common.Helpers.WebLayoutHelper.ParseQuotesInText(AlternateText);

			AppendDatePickerProperties(properties);
			
			// The column title marks editable required fields, so "Amount" becomes "Amount *". A
			// read-only or optional field keeps its plain description.
			return Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), variableName,
				Description + (!Readonly && Required ? " *" : ""), null, properties);
		}


		#endregion

		// Resolves the SDT item this node points to through SDT and FieldSpecifier. If the item is
		// based on a date type and DatePicker is off, the date picker is turned off. Otherwise the
		// flat display setting is passed on. Both keys go in with Add, so the dictionary must not
		// already hold them.
		private void AppendDatePickerProperties(Dictionary<string, object> properties)
		{
			SDTItem sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), FieldSpecifier);
			if ((sdtItem.BasedOn != null) && IsDateVariable(sdtItem.BasedOn, ((KBObjectPart)this.FormDesignerPart).Model) && !DatePicker)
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

		// Copies the type of the resolved SDT item onto the given variable, so the variable
		// matches the field this node shows.
		public void DefineVariableBasedOnSDTITem(Variable var)
		{
			SDTItem sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
			Common.Helpers.WebFormHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
		}

		#region GENERATION

		// Returns no definitions unless the node uses the dynamic combobox or toggle control type.
		// In that case the values, category, source item and domain element variables are defined
		// from the ControlInfoNode child's data source, item category and data provider.
		public IEnumerable<VariableDefinition> GetVariables()
		{
			IEnumerable<VariableDefinition> retVal = Enumerable.Empty<VariableDefinition>();
			
			Domain dom = null;
			// The call is made only for its out value; dom stays null when the type is not based
			// on an enumerated domain.
			EDBTypeHelper.IsBasedOnEnumeratedDomain(this.TypeInfo, out dom);
			
			if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType())
			{
				retVal = K2BCommons.GetVariableDefinitions(Model, "K2BDynamicComboValue", "K2BDynamicComboValues",
					"K2BDynamicComboCategoryValue", "K2BDynamicComboSourceDPItem", "DomainElement",
					GetChildByType<ControlInfoNode>().DataSourceFrom, GetChildByType<ControlInfoNode>().ItemCategory.GetKBObject(Model).Name,
					dom, GetChildByType<ControlInfoNode>().DataProvider.GetKBObject(Model) as DataProvider);
			}
			
			return retVal;
		}

		// Yields its results lazily, one FormVariable for each VariableNode child, named and typed
		// by that child.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			List<VariableNode> variables = this.GetChildrenByType<VariableNode>();
			foreach (VariableNode node in variables)
			{
				FormVariable var = new FormVariable();
				var.InternalName = node.GenerateVariableName();
				node.SetVariableType(var);
				yield return var;
			}
		}

		// The visibility variable is needed only under a GridNode that allows runtime column
		// selection and already has a last-grid-init event to set it.
		private bool NeedsIsVisibleVariable()
		{
			GridNode grid = GetParent<GridNode>();
			if (grid != null && AllowRuntimeColumnSelection && grid.HasLastGridInitEvent())
			{
				return true;
			}
			return false;
		}

		public string GetColumnFiltersSectionControlName()
		{
			return this.GetControlName("ColumnsFilterSection");
		}
		// A BaseGridNode ancestor is returned only if it lists this node among its
		// GridSDTVariables; deeper nesting alone gives null.
		public BaseGridNode GetBaseGridNodeIfInsideGrid()
		{
			var parent = GetParent<BaseGridNode>();
			if (parent != null)
			{
				if (parent.GridSDTVariables.Contains(this))
					return parent;
			}
			return null;
		}

		// Gives null when there is no reference, or when the reference resolves to something other
		// than an SDT.
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref != null)
			{
				KBObject kbo = objref.GetKBObject(Model);
				if (kbo is SDT)
					return kbo as SDT;
			}
			return null;
		}

		public string GetVariableSDT()
		{
			var parentNode = GetParent(this);

			if (parentNode == null)
				throw new WebPanelDesignerException(string.Format(WebPanelDesignerException.SDTNODE_NOT_FOUND,
					Field));

			return GetVariableSDT(parentNode);
		}

		// Climbs the parents until a container names the SDT variable. An attributes node with a
		// level gives its NameSpace. A grid with a level SDT gives LevelSDTVariable. A layout
		// content node with an SDT gives its variable name. Any other kind of node, or walking
		// past the root, stops the climb with an empty string.
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode is AttributesNode)
			{
				AttributesNode attributes = baseDesignerNode as AttributesNode;
				if (!String.IsNullOrEmpty(attributes.LevelSDT))
					return attributes.NameSpace;

				return GetVariableSDT(GetParent(baseDesignerNode));
			}

			if (baseDesignerNode is BaseGridNode)
			{
				BaseGridNode gridNode = baseDesignerNode as BaseGridNode;
				if (gridNode.HasLevelSDT)
					return gridNode.LevelSDTVariable;

				return GetVariableSDT(GetParent(gridNode));
			}

			if (baseDesignerNode is LayoutContentNode)
			{
				LayoutContentNode layoutNode = baseDesignerNode as LayoutContentNode;
				if ((layoutNode.SDT != null))
					return layoutNode.SDTVariableName;
			}

			return string.Empty;
		}

		// Finds the SDT reference and level bound to this node's context. A node with no parent
		// gives null and an empty level. A GridColumnsNode parent gives the enclosing grid's
		// values. An attributes parent with its own SDT gives those values. Otherwise a free-style
		// section, or a layout content without an SDT, defers to the grid above it. For example,
		// an unbound attributes node inside a FreeStyleSectionNode inside a grid gives that grid's
		// SDT and LevelSDT.
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out String levelSDT)
		{
			if (node.GetParent(node) == null)
			{
				levelSDT = string.Empty;
				return null;
			}

			if (node.GetParent(node) is GridColumnsNode)
			{
				var gridNode = node.GetParent(node.GetParent(node)) as BaseGridNode;
				levelSDT = gridNode.LevelSDT;
				return gridNode.SDT;
			}

			if (!(node.GetParent(node) is AttributesNode))
				return GetParentSDTAndLevel(node.GetParent(node), out levelSDT);

			var attrNode = node.GetParent(node) as AttributesNode;
			if (attrNode.SDT != null)
			{
				levelSDT = attrNode.LevelSDT;
				return attrNode.SDT;
			}

			if (node.GetParent(node.GetParent(node)) is FreeStyleSectionNode)
			{
				var freeStyleGridNode = node.GetParent(node.GetParent(node.GetParent(node))) as BaseGridNode;
				levelSDT = freeStyleGridNode.LevelSDT;
				return freeStyleGridNode.SDT;
			}
			else if (node.GetParent(node.GetParent(node)) is LayoutContentNode)
			{
				var layoutContentNode = node.GetParent(node.GetParent(node)) as LayoutContentNode;
				if (layoutContentNode.SDT != null)
				{
					// A layout content bound directly to an SDT has no level, so the level is
					// empty.
					levelSDT = "";
					return layoutContentNode.SDT;
				}

				var layoutGridNode = node.GetParent(node.GetParent(node.GetParent(node))) as BaseGridNode;
				levelSDT = layoutGridNode.LevelSDT;
				return layoutGridNode.SDT;
			}

			return GetParentSDTAndLevel(node.GetParent(node), out levelSDT);
		}


		// Only contextual help needs load-event code, and the grid type and grid node do not
		// change what is added.
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			AppendContextualHelpLoadEventInitializationCode(sb);
		}

		private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
		{
			// Code is added only when a help value is set and the enclosing WebFormNode uses the
			// Custom input-controls layout; the node is expected to have such a WebFormNode
			// ancestor.
			if (!String.IsNullOrEmpty(ContextualHelpValue))
			{
				WebFormNode wfNode = GetParent<WebFormNode>();
				if (wfNode.InputControlsLayout == WebFormGenerators_Enum.Custom)
					AppendContextHelpUserControlLoadCode(sb);
			}

		}


		#endregion
    }
}
