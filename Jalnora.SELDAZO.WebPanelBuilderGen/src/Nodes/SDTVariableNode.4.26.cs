/*
 * Builds the abstract web-form markup for an SDT variable node, whether it sits in an attributes
 * section or a grid column, and works out which SDT level variable it binds to by walking up the
 * designer tree. Both form builders fill a property dictionary with invite message, tooltip, alt
 * text and date-picker flags, then hand it and the resolved variable name to WebLayoutHelper.
 * Dynamic-combo variable definitions are produced only when HasDynamicComboboxLanviRaControlType
 * is true, and are wrapped lazily as FormVariable objects. The parent-walking methods recurse
 * upward until they reach an attributes, grid or layout-content node, or run out of parents.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.GXplorer.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator.WebForm;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef pairs a logical key with a name template;
	// GetControl("ColumnsFilterSection") and GetVariables() look things up by these same keys, so
	// renaming a key here requires changing those calls too.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("Variable", ControlType_Enum.Textbox, ControlVisibilityType_Enum.NotVisible, "SDTVar_{InternalName}")]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Hidden, "{InternalName}_DynamicComboValue")]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Hidden, "{InternalName}_SourceDPItem")]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Hidden, "{InternalName}_DynamicComboValues")]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Hidden, "{InternalName}_DynamicComboCategoryValue")]
	[ControlDef("LeftText", ControlType_Enum.Textbox, ControlVisibilityType_Enum.NotVisible, "{InternalName}_var_LeftText")]
	[ControlDef("Label", ControlType_Enum.Textbox, ControlVisibilityType_Enum.NotVisible, "TextBlock_var_{InternalName}")]
	[ControlDef("TableContainer", ControlType_Enum.Textbox, ControlVisibilityType_Enum.NotVisible, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Textbox, ControlVisibilityType_Enum.NotVisible, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Textbox, ControlVisibilityType_Enum.NotVisible, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Textbox, ControlVisibilityType_Enum.NotVisible, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Hidden, "IsVisibleSDTVar_{InternalName}")]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Hidden, "GridKey_{InternalName}")]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Hidden, "SelectionSummary_{InternalName}")]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Hidden, "S_{InternalName}")]
	[ControlDef("RightText", ControlType_Enum.Textbox, ControlVisibilityType_Enum.NotVisible, "{InternalName}_var_RightText")]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Textbox, ControlVisibilityType_Enum.NotVisible, "{InternalName}_GridSettingsContainer")]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Textbox, ControlVisibilityType_Enum.NotVisible, "{InternalName}_ColumnsFilterSection")]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.ClassMethodReference, MethodVisibilityType_Enum.NotVisible, "&{InternalName}.CreateItem")]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.MethodCall, MethodVisibilityType_Enum.NotVisible, "'{InternalName}_SetValues'")]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty,
		INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, CommonGenerationHelpers.ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
	{
		#region Abstract

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetAbstractWebFormForAttributesSection()
		{
			Dictionary<string, object> properties;
			string variable;
			GetPropertiesForAttributesSectionVariable(out properties, out variable);
			// When Required, the class name is appended, so a variable "Name" becomes the label
			// "Name Attribute_Required"; otherwise the bare variable name is used.
			string label = Required ? variable + " Attribute_Required" : variable;

			// Must run before rendering, because WebLayoutHelper.Variable reads only the
			// dictionary it is given.
			AppendAbstractSpecificProperties(properties);

			return WebLayoutHelper.Variable(GetVariableSDT(), label, Description, null, properties);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			// Invite message and line limit are editing aids, so they are written only when the
			// control is not read-only; a MaxNumbersOfLines of zero or less is treated as unset.
			if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
				properties["inviteMessage"] = InviteMessage;
			if (!Readonly && MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;
			// The label is suppressed when there is no description, or when the description is
			// generated as a separate control.
			if (String.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
				properties["labelPosition"] = "None";
			// Uses Add rather than the indexer, so properties must not already contain "title" on
			// entry.
			if (!string.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			if (!string.IsNullOrEmpty(AlternateText))
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);

			AppendDatePickerProperties(properties);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetAbstractWebFormForGrid()
		{
			Dictionary<string, object> properties;
			string columnHeader;
			GetPropertiesForGridVariable(out properties, out columnHeader);

			// The leading space keeps the responsive classes separated from any text joined before
			// them; GetParent<GridNode>() is dereferenced directly, so this path assumes the node
			// sits under a GridNode.
			properties["ColumnClass"] =  " " + WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().PatternInstances.GetResponsivePatternArea(false), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

			properties["ColVisible"] = Visible;

			if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
			if (!string.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			if (!string.IsNullOrEmpty(AlternateText))
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);

			AppendDatePickerProperties(properties);

			// Editable required columns get a marker in the header text, e.g. Description "Amount"
			// with Required true and Readonly false gives "Amount *".
			return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), columnHeader,
													Description + ((!Readonly && Required) ? " *" : ""), null, properties);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendDatePickerProperties(Dictionary<string, object> properties)
		{
			SDTItem sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);

			// A date-based SDT item with DatePicker switched off gets USE_DATEPICKER false; every
			// other case, including items with no BasedOn, records DisplayFlat under
			// FLAT_DATEPICKER. Both keys are written with Add, so they must not already be
			// present.
			if (sdtItem.BasedOn != null && IsDateVariable(sdtItem.BasedOn, FormDesignerPart.Model) && !DatePicker)
			{
				if (!IsInsideParentType<GridColumnsNode>())
				{
					properties.Add("USE_DATEPICKER", false);
				}
				else
					properties.Add("USE_DATEPICKER", false);
			}
			else
			{
				if (!IsInsideParentType<GridColumnsNode>())
				{
					properties.Add("FLAT_DATEPICKER", DisplayFlat);
				}
				else 
					properties.Add("FLAT_DATEPICKER", DisplayFlat);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DefineVariableBasedOnSDTITem(Variable var)
		{
			// The child found for FieldSpecifier at item level is cast to SDTItem, so a field that
			// resolves to another kind of child throws InvalidCastException here.
			SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).GetChild(Structure.SDTLevel.Item, FieldSpecifier, true);
			DefineVariableForSDTItem(var, sdtItem);
		}

		#endregion

		#region K2B Tools Dynamic Combo

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<VariableDefinition> GetVariables()
		{
			// Stays empty unless the node uses the dynamic combobox control type.
			IEnumerable<VariableDefinition> variableDefinitions = Enumerable.Empty<VariableDefinition>();

			if (HasDynamicComboboxLanviRaControlType())
			{
				// The four keys match the VariableDef attributes on this class; data source, item
				// category name and data provider all come from the first ControlInfoNode child.
				variableDefinitions = LanviRaDynamicComboHelper.GetVariableDefinitions(Model, "K2BDynamicComboValue", "K2BDynamicComboValues", "K2BDynamicComboCategoryValue", "K2BDynamicComboSourceDPItem",
					this.GetChildByType<ControlInfoNode>().DataSourceFrom.ToString(), this.GetChildByType<ControlInfoNode>().ItemCategory.GetKBObject(Model).Name,
					this.GetChildByType<ControlInfoNode>().DataProvider.GetKBObject(Model) as DataProvider);
			}

			return variableDefinitions;
		}
		#endregion

		#region IVariablesGenerator Members

		// An iterator: nothing is computed until the caller enumerates, and each enumeration
		// re-runs GetVariables().
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			foreach (FormVariable formVariable in GenerateK2BDynamicComboVariables(varParts))
			{
				yield return formVariable;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerable<FormVariable> GenerateK2BDynamicComboVariables(VariablesPart varParts)
		{
			foreach (VariableDefinition variable in GetVariables())
			{
				yield return new FormVariable(variable, varParts);
			}
		}

		#endregion

		#region Property IsVisible

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool NeedsIsVisibleVariable()
		{
			GridNode parentGrid = GetParent<GridNode>();

			// An IsVisible variable is needed only under a GridNode with a responsive pattern and
			// runtime column selection; even then it depends on whether the grid has hidden
			// columns.
			if (null != parentGrid && parentGrid.PatternInstances.HasResponsivePattern && AllowRuntimeColumnSelection)
				return parentGrid.HasHiddenColumns;

			return false;
		}

		#endregion Property IsVisible

		#region ICustomizableColumn Members

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetColumnFiltersSectionControlName()
		{
			return GetControl("ColumnsFilterSection");
		}

		#endregion ICustomizableColumn Members

		#region Column

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BaseGridNode GetBaseGridNodeIfInsideGrid()
		{
			BaseGridNode grid = GetParent<BaseGridNode>();
			// A node nested under a grid but not listed among its GridSDTVariables yields null,
			// the same as one outside any grid.
			if (grid != null && grid.GridSDTVariables.Contains(this))
				return grid;

			return null;
		}


		#endregion

		#region Pattern

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			// A null reference and an object that is not an SDT both give null.
			KBObject mySDT = objref == null ? null : objref.GetKBObject(Model);

			return mySDT as SDT;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetVariableSDT()
		{
			BaseDesignerNode baseDesignerNode = (BaseDesignerNode)GetParent();
			if (baseDesignerNode == null)
				throw new WebPanelDesignerException(WebPanelDesignerMessages.GetString("EXC_NoParentHasPattern", Field));

			return GetVariableSDT(baseDesignerNode);
		}

		// Resolution rules: an AttributesNode returns its LevelSDT if non-empty, otherwise defers
		// to its parent; a BaseGridNode returns LevelSDT when non-null, and a GridColumnsNode
		// returns it even when null; a LayoutContentNode returns empty without an SDT reference;
		// anything else, including a null parent reached by recursion, returns empty. Example: an
		// AttributesNode with empty LevelSDT inside a grid whose LevelSDT is "Items" resolves to
		// "Items".
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode is AttributesNode)
			{
				if (!string.IsNullOrEmpty(((AttributesNode)baseDesignerNode).LevelSDT))
					return ((AttributesNode)baseDesignerNode).LevelSDT;

				return GetVariableSDT((BaseDesignerNode)baseDesignerNode.GetParent());
			}
			else if (baseDesignerNode is BaseGridNode)
			{
				BaseGridNode gridNode = (BaseGridNode)baseDesignerNode;
				if ((gridNode.LevelSDT != null) || (gridNode is GridColumnsNode))
					return gridNode.LevelSDT;

				return GetVariableSDT((BaseDesignerNode)gridNode.GetParent());
			}
			else if (baseDesignerNode is LayoutContentNode)
			{
				LayoutContentNode node = (LayoutContentNode)baseDesignerNode;
				if (node.PatternReferences.SDT == null)
					return string.Empty;

				return node.LevelSDT;
			}

			return string.Empty;
		}

		// Returns the SDT reference that governs this node, and through levelSDT the level inside
		// it, searching ancestors until one owns an SDT reference.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.GetParent() != null)
			{
				// A grid-columns container always sits directly under its grid, so the grid two
				// levels up supplies both SDT and level.
				if (node.GetParent() is GridColumnsNode)
				{
					BaseGridNode grid = node.GetParent().GetParent() as BaseGridNode;
					levelSDT = grid.LevelSDT;
					return grid.PatternReferences.SDT;
				}
				else if (node.GetParent() is AttributesNode)
				{
					AttributesNode attrBaseGridNode = node.GetParent() as AttributesNode;
					// An attributes section with its own SDT reference takes precedence over
					// anything above it.
					if (attrBaseGridNode.PatternReferences.SDT != null)
					{
						levelSDT = attrBaseGridNode.LevelSDT;
						return attrBaseGridNode.PatternReferences.SDT;
					}

					// Inside a free-style section the grid is three levels up: attributes,
					// section, then grid.
					if (node.GetParent().GetParent() is FreeStyleSectionNode)
					{
						BaseGridNode grid = node.GetParent().GetParent().GetParent() as BaseGridNode;
						levelSDT = grid.LevelSDT;
						return grid.PatternReferences.SDT;
					}
					else if (node.GetParent().GetParent() is LayoutContentNode)
					{
						LayoutContentNode layoutContent = node.GetParent().GetParent() as LayoutContentNode;
						// A layout content without its own SDT falls back to the enclosing grid;
						// with one, the SDT is returned at the empty level.
						if (layoutContent.PatternReferences.SDT == null)
						{
							BaseGridNode grid = node.GetParent().GetParent().GetParent() as BaseGridNode;
							levelSDT = grid.LevelSDT;
							return grid.PatternReferences.SDT;
						}

						levelSDT = string.Empty;
						return layoutContent.PatternReferences.SDT;
					}

					// No recognised shape matched, so the search continues from the parent.
					return GetParentSDTAndLevel((BaseDesignerNode)node.GetParent(), out levelSDT);
				}

				return GetParentSDTAndLevel((BaseDesignerNode)node.GetParent(), out levelSDT);
			}
			else
			{
				// Reaching the root without finding an SDT yields null with an empty level.
				levelSDT = string.Empty;
				return null;
			}
		}

		#endregion

		#region Load

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			// The grid type and grid node arguments are not used; only the contextual help
			// initialization code is appended.
			AppendContextualHelpLoadEventInitializationCode(sb);
		}

		#endregion
	}
}
