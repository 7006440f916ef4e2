/*
 * Turns a designer node bound to one SDT field into web-form output. That output is layout text
 * for either an attributes section or a grid column, plus the form variables and hidden variables
 * the node needs and the SDT variable it reads and writes. The layout builders fill a properties
 * dictionary from the node's settings (invite message, tooltip, alternate text, date picker) and
 * pass it, with the variable name from GetVariableSDT, to WebLayoutHelper. GetVariableSDT and
 * GetParentSDTAndLevel climb the designer tree through grids, attributes nodes and layout content
 * nodes to find the SDT and variable the field belongs to. The variable generators check the child
 * ControlInfoNode, so combo, toggle and suggest variables appear only for those control types.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebPanel;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each {InternalName} pattern below names a control, variable or method after this node. For a
	// node named Amount, the Variable control is SDTVar_Amount and the required marker is
	// TextBlock_var_Required_Amount, the same names that GetVariables(VariablesPart) builds by
	// hand with String.Format.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[ControlDef("Variable", ControlType_Enum.Controller, ControlVisibilityType_Enum.Visible, "SDTVar_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Controller, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Controller, ControlVisibilityType_Enum.Visible, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("LeftText", ControlType_Enum.Controller, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Controller, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Controller, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Controller, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Controller, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Controller, ControlVisibilityType_Enum.Visible, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Controller, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Hidden, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Hidden, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Hidden, "GridKey_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Hidden, "SelectionSummary_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Hidden, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Hidden, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Hidden, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Hidden, "{InternalName}_SourceDPItem", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Hidden, "{InternalName}_Iterator", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Hidden, "{InternalName}_MatchCount", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Public, MethodVisibilityType_Enum.Hidden, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Private, MethodVisibilityType_Enum.Hidden, "&{InternalName}.CreateItem", true)]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		#region IAbstractWebFormGenerator Members

		// Builds the layout with no label position or width, passing null for both to the
		// three-argument overload.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			return GetAbstractWebForm(webFormPart, null, null);
		}

		// Builds the attributes-section layout from the base properties and label plus the shared
		// extras. A required field gets Attribute_Required appended to its label even when
		// read-only, while the grid path marks only editable required fields.
		private string GetAbstractWebFormForAttributesSection(string labelPosition, string labelWidth)
		{
			Dictionary<string, object> properties;
			string label;

			GetPropertiesForAttributesSectionVariable(out properties, out label);

			AppendAbstractSpecificProperties(properties, labelPosition, labelWidth);

			if (Required)
			{
				label = label + " Attribute_Required";
			}

			string description = Description;

			// The variable name comes from GetVariableSDT, which throws when no enclosing SDT node
			// is found.
			return WebLayoutHelper.Variable(GetVariableSDT(), label, description, null, properties);
		}

		// Editing hints (invite message and line limit) are added only when the field is not
		// read-only. A MaxNumbersOfLines of zero or less leaves the line limit unset.
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties, string labelPosition, string labelWidth)
		{
			if (!Readonly)
			{
				if (!String.IsNullOrEmpty(InviteMessage))
				{
					properties["inviteMessage"] = InviteMessage;
				}
				if (MaxNumbersOfLines > 0)
				{
					properties["MaxTextNumberLines"] = MaxNumbersOfLines;
				}
			}

			WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, properties);

			if (!String.IsNullOrEmpty(Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}

			if (!String.IsNullOrEmpty(AlternateText))
			{
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
			}

			AppendDatePickerProperties(properties);
		}

		// Builds the grid-column layout. Visibility per screen size becomes a space-joined class
		// list computed against the enclosing GridNode, and the column's Visible flag is stored as
		// ColVisible.
		private string GetAbstractWebFormForGrid()
		{
			Dictionary<string, object> properties;
			string label;

			GetPropertiesForGridVariable(out properties, out label);
			var gridColumnClass = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>(), this, false,
																							  ShowInExtraSmall,
																							  ShowInSmall,
																							  ShowInMedium,
																							  ShowInLarge));
			properties["ColumnClass"] = " " + gridColumnClass;
			properties["ColVisible"] = Visible;
			// Here the invite message goes under invitemsg, not the inviteMessage key used in the
			// attributes section.
			if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
			{
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
			}
			if (!String.IsNullOrEmpty(Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}
			if (!String.IsNullOrEmpty(AlternateText))
			{
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
			}
			AppendDatePickerProperties(properties);
			// The column title marks only editable required fields. A Description of Price with
			// Required set and Readonly clear becomes "Price *"; a read-only required field stays
			// "Price".
			return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), label, string.Format("{0}{1}", Description, !Readonly && Required ? " *" : ""), null, properties);
		}

		// Looks up the bound SDT item by FieldSpecifier. If it is based on a date type and the
		// DatePicker option is off, USE_DATEPICKER is set to false; otherwise FLAT_DATEPICKER
		// carries DisplayFlat. Both keys go in with Add, so each can be set only once per
		// dictionary.
		private void AppendDatePickerProperties(Dictionary<string, object> properties)
		{
			SDTItem sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);

			if (sdtItem.BasedOn != null && IsDateVariable(sdtItem.BasedOn, FormDesignerPart.Model) && !DatePicker)
			{
				if (!IsInsideParentType<GridColumnsNode>())
				{
					properties.Add("USE_DATEPICKER", false);
				}
				else
				{
					properties.Add("USE_DATEPICKER", false);
				}

			}
			else
			{
				if (!IsInsideParentType<GridColumnsNode>())
				{
					properties.Add("FLAT_DATEPICKER", DisplayFlat);
				}
				else
				{
					properties.Add("FLAT_DATEPICKER", DisplayFlat);
				}
			}
		}
		#endregion

		#region IVariablesGenerator Members

		// Resolves the SDT item through FieldSpecifier and lets CommonHelpers shape the given
		// variable after it. The cast throws if the child found is not an SDTItem.
		public void DefineVariableBasedOnSDTITem(Variable var)
		{
			Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).GetChildBySpecifier(FieldSpecifier);
			CommonHelpers.DefineVariableBasedOnSDTITemSDTVariable(var, sdtItem);
		}

		// Returns no definitions unless the control type is a dynamic combo, toggle or suggest. In
		// that case the helper gets the hidden-variable keys declared on the class, the child
		// control info's data source, the category object's name, the enumerated domain and the
		// data provider.
		public IEnumerable<VariableDefinition> GetVariables()
		{
			IEnumerable<VariableDefinition> variableDefinitions = Enumerable.Empty<VariableDefinition>();

			Domain domain;
			// Only the out domain from this call is kept, and it is passed to the helper below.
			EDBTypeHelper.IsBasedOnEnumeratedDomain(TypeInfo, out domain);
			if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType() || HasSuggestLanviRaControlType())
			{
				// Union keeps each definition once, comparing by the type's default equality.
				variableDefinitions = variableDefinitions.Union(LanviRaExtendedControlsHelper.GetExtendedControlValuesVariableDefinitions(Model, GetChildByType<ControlInfoNode>(),
					"SELDAZODynamicComboValue", 
					"SELDAZODynamicComboValues", 
					"SELDAZODynamicComboCategoryValue", 
					"SELDAZODynamicComboSourceDPItem", 
					"DomainElement", 
					GetChildByType<ControlInfoNode>().DataSourceFrom, 
					GetChildByType<ControlInfoNode>().ItemCategory != null ? GetChildByType<ControlInfoNode>().ItemCategory.GetKBObject(Model).Name : null, 
					domain, 
					GetChildByType<ControlInfoNode>().DataProvider != null ? GetChildByType<ControlInfoNode>().DataProvider.GetKBObject(Model) as DataProvider : null,
					"MatchCount",
					"Iterator"));
			}

			return variableDefinitions;
		}

		// True only when a ControlInfoNode child exists and is a dynamic combo or suggest; with no
		// such child the result is false.
		private bool ShouldGenerateMatchCountVariable()
		{
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
			if (controlInfoNode == null)
				return false;

			return controlInfoNode.IsDynamicCombo() || controlInfoNode.IsSuggest();
		}

		// Uses the same test as ShouldGenerateMatchCountVariable: only dynamic combo and suggest
		// controls qualify.
		private bool ShouldGenerateIteratorVariable()
		{
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
			if (controlInfoNode == null)
				return false;

			return controlInfoNode.IsDynamicCombo() || controlInfoNode.IsSuggest();
		}

		// Lists, by name, the form controls this node places. A disabled node contributes only the
		// grid settings container and conditional style entries. For InternalName Amount as an
		// editable dynamic combo with the label on top and no context help, it yields
		// TextBlock_var_Required_Amount, SDTVar_Amount, TextBlock_var_Amount, Amount_var_LeftText
		// and Table_Container_Amount.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{

            if (!Disabled)
            {
                bool isDynamicComboOrSuggest = HasDynamicComboboxOrSuggestLanviRaControlType();
                if (isDynamicComboOrSuggest && !Readonly)
                {
                    yield return new FormVariable(VariableType.Variable, String.Format("TextBlock_var_Required_{0}", InternalName), Source_Type.DataSelector);

                    // Left and Auto both place the label text on the left. Top is handled further
                    // down, after the main controls.
                    if (LabelPosition == LabelPositionEnum.Left || LabelPosition == LabelPositionEnum.Auto)
                    {
                        yield return new FormVariable(VariableType.Variable, String.Format("{0}_var_LeftText", InternalName), Source_Type.DataSelector);
                    }
                    if (isDynamicComboOrSuggest && LabelPosition == LabelPositionEnum.Right)
                    {
                        yield return new FormVariable(VariableType.Variable, String.Format("{0}_var_RightText", InternalName), Source_Type.DataSelector);
                    }
                }

                yield return new FormVariable(VariableType.Variable, String.Format("SDTVar_{0}", InternalName), Source_Type.DataSelector);
                yield return new FormVariable(VariableType.Variable, String.Format("TextBlock_var_{0}", InternalName), Source_Type.DataSelector);

                // The help image control exists only for the two image-based context help modes.
                if (ContextHelpImage == ContextHelpEnum.Image || ContextHelpImage == ContextHelpEnum.ImageWithHelpLink)
                {
                    yield return new FormVariable(VariableType.Variable, String.Format("{0}_var_ContextHelpImage", InternalName), Source_Type.DataSelector);
                }

                if (isDynamicComboOrSuggest && LabelPosition == LabelPositionEnum.Top)
                {
                    yield return new FormVariable(VariableType.Variable, String.Format("{0}_var_LeftText", InternalName), Source_Type.DataSelector);
                }
                // Autocomplete fields get the container table as well, even when they are not a
                // dynamic combo or suggest.
                if (isDynamicComboOrSuggest || IsAutoComplete())
                {
                    yield return new FormVariable(VariableType.Variable, string.Format("Table_Container_{0}",InternalName), Source_Type.DataSelector);
                }
            }

			// These two entries are produced even for a disabled node. The grid settings container
			// applies only when the node is not among a grid's columns.
			if (!IsInsideParentType<GridColumnsNode>() && Variable_GridSettings)
				yield return new FormVariable(VariableType.Variable, String.Format("{0}_GridSettingsContainer", InternalName), Source_Type.DataSelector);
			if (ColumnConditionalStyle)
				yield return new FormVariable(VariableType.Variable, String.Format("SELDAZOVarStyle_{0}", InternalName), Source_Type.DataSelector);
		}

		// Outside any GridNode no visibility variable is needed. Inside a BaseGridNode that allows
		// runtime column selection one is always needed. Otherwise ShouldHaveVarIsVisibleGenerated
		// decides.
		private bool NeedsIsVisibleVariable()
		{
			var parentNode = GetParent<GridNode>();
			if (parentNode == null)
				return false;

			if (parentNode is BaseGridNode && this.AllowRuntimeColumnSelection)
				return true;

			return this.ShouldHaveVarIsVisibleGenerated();
		}
		#endregion

		// The ColumnsFilterSection control is declared on the class with the pattern
		// {InternalName}_ColumnsFilterSection.
		public string GetColumnFiltersSectionControlName()
		{
			return GetChildInternalName(this, "ColumnsFilterSection");
		}

		// Returns the nearest BaseGridNode ancestor only when that grid lists this node in its
		// GridSDTVariables. A node that merely sits somewhere under a grid yields null.
		public BaseGridNode GetBaseGridNodeIfInsideGrid()
		{
			BaseGridNode node = GetParent<BaseGridNode>();
			if (node != null && node.GridSDTVariables.Contains(this))
				return node;
			return null;
		}
		#region IGridSDTVariableNode Members

		// because original method uses SDTVariableNode.GetVariableSDT() and it depends on the model to be set (BaseDesignerNode.Model), 
		// and when the method is called, the model is not set to the node the method is executed 
		public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
		{
			KBObject sdt = null;

			// A null reference, or one that resolves to something other than an SDT, yields null.
			if (objref != null)
			{
				sdt = objref.GetKBObject(Model);
				if (sdt is Jalnora.Genexus.Common.Objects.SDT)
					return sdt as Jalnora.Genexus.Common.Objects.SDT;
			}
			return null;
		}

		// Needs an enclosing SDT node; without one it throws the GridSDTNode_InvalidSDT error
		// naming the field.
		public string GetVariableSDT()
		{
			var currentNode = GetParentSDT();
			if (currentNode == null)
				throw new WebPanelDesignerException(STR_WebPanel.GetString("GridSDTNode_InvalidSDT", Field));

			return GetVariableSDT(currentNode);
		}


		// Picks the variable name by node kind. A grid gives its SaveAs, and an attributes node
		// gives its SaveAs or, when that is empty, its parent's result. A layout content node
		// gives its variable's internal name. Anything else, including null, gives an empty
		// string.
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			BaseGridNode gridNode = baseDesignerNode as BaseGridNode;
			if (gridNode != null)
				return gridNode.SaveAs;

			if (baseDesignerNode is AttributesNode)
			{
				AttributesNode attNode = baseDesignerNode as AttributesNode;
				if (!String.IsNullOrEmpty(attNode.SaveAs))
					return attNode.SaveAs;
				//Si no se indica el SaveAs del Attribute este puede estar contenido
				//en un azul antes de la declaracion del atributo, por lo que hay que
				//pedir el SaveAs de los padres del Attribute Node.
				return GetVariableSDT(baseDesignerNode.GetParent());
			}

			if (baseDesignerNode is LayoutContentNode)
			{
				LayoutContentNode contNode = baseDesignerNode as LayoutContentNode;
				if (contNode.Variable != null)
					return contNode.Variable.internalName;
			}

			// Reached for other node kinds and for a null node after climbing past the root, since
			// null matches none of the checks above.
			return string.Empty;
		}

		// Walks up from node to find the SDT reference that scopes it, and returns that level's
		// variable name through levelSDT. Grid columns use the grid two levels up. An attributes
		// node uses its own SDT if it has one, else the grid above a free-style section or layout
		// content node. At the root, levelSDT is empty and the result is null.
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.GetParent() != null)
			{
				if (node.GetParent() is GridColumnsNode)
				{
					BaseGridNode gridNode = node.GetParent().GetParent() as BaseGridNode;
					levelSDT = gridNode.SaveAs;
					return gridNode.SDT;
				}
				else if (node.GetParent() is AttributesNode)
				{
					AttributesNode attNode = node.GetParent() as AttributesNode;
					if (attNode.SDT != null)
					{
						levelSDT = attNode.SaveAs;
						return attNode.SDT;
					}

					if (node.GetParent().GetParent() is FreeStyleSectionNode)
					{
						BaseGridNode freeGridNode = node.GetParent().GetParent().GetParent() as BaseGridNode;
						levelSDT = freeGridNode.SaveAs;
						return freeGridNode.SDT;
					}

					if (node.GetParent().GetParent() is LayoutContentNode)
					{
						LayoutContentNode layoutNode = node.GetParent().GetParent() as LayoutContentNode;
						// A layout content node without its own SDT takes the grid above it. With
						// its own SDT, the level name is left empty.
						if (layoutNode.SDT == null)
						{
							BaseGridNode layoutGridNode = node.GetParent().GetParent().GetParent() as BaseGridNode;
							levelSDT = layoutGridNode.SaveAs;
							return layoutGridNode.SDT;
						}
						levelSDT = string.Empty;
						return layoutNode.SDT;
					}

					// An attributes node with no SDT and no recognized grandparent defers to the
					// next level up.
					return GetParentSDTAndLevel(node.GetParent(), out levelSDT);
				}
				else
				{
					return GetParentSDTAndLevel(node.GetParent(), out levelSDT);
				}
			}

			levelSDT = string.Empty;
			return null;
		}
		#endregion

		#region IGridItem Members

		// Only contextual help setup is emitted; the grid type and grid node arguments do not
		// change the output.
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			AppendContextualHelpLoadEventInitializationCode(sb);
		}

		#endregion
	}
}
