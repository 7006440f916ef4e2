/*
 * Describes the designer node for an SDT variable item and registers, through its attributes, the
 * controls, icons, subroutines, methods and variables the generator may create for each item.
 * Every registration pairs one of the class constants with a name pattern built around
 * {InternalName}, so each node instance gets its own names. Composites lists which child node
 * types the node accepts. GetVariables lazily yields the form variables the node needs, each
 * tagged with the same constant key that its VariableDef attribute declares.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Descriptors.Documentor;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Generator = Jalnora.SELDAZO.ObjectDesigner.Generator;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The caption, image and internal-name descriptions are passed in as class constants, so the
	// node's display settings are edited there rather than in the attribute itself.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false,
		InternalNameDescription = SDTVariableNode.INTERNAME_DESCRIPTION,
		CaptionProperties = SDTVariableNode.NodeCaptionProperties,
		ImageProperties = SDTVariableNode.NodeImageProperties)]
	[Generator.ControlDef(CONTROL_LABEL, ControlType_Enum.IsAccesor, ControlVisibilityType_Enum.IsArray, "TextBlock_var_{InternalName}", true)]
	[Generator.ControlDef(REQUIRED_TEXTBLOCK, ControlType_Enum.IsAccesor, ControlVisibilityType_Enum.IsArray, "TextBlock_var_Required_{InternalName}", true)]
	[Generator.ControlDef(CONTROL_SDT_VARIABLE, ControlType_Enum.IsAccesor, ControlVisibilityType_Enum.IsArray, "SDTVar_{InternalName}", true)]
	[Generator.ControlDef(TABLE_CONTAINER, ControlType_Enum.IsAccesor, ControlVisibilityType_Enum.IsArray, "Table_Container_{InternalName}", true)]
	[Generator.ControlDef(LEFT_TEXT, ControlType_Enum.IsAccesor, ControlVisibilityType_Enum.IsArray, "{InternalName}_var_LeftText", true)]
	[Generator.ControlDef(RIGHT_TEXT, ControlType_Enum.IsAccesor, ControlVisibilityType_Enum.IsArray, "{InternalName}_var_RightText", true)]
	[Generator.ControlDef(CONTEXT_HELP_IMAGE, ControlType_Enum.IsAccesor, ControlVisibilityType_Enum.IsArray, "{InternalName}_var_ContextHelpImage", true)]
	[Generator.ControlDef(RUN_TIME_SELECTOR_TEXTBLOCK, ControlType_Enum.IsAccesor, ControlVisibilityType_Enum.IsArray, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[Generator.ControlDef(COLUMNS_FILTER_SECTION, ControlType_Enum.IsAccesor, ControlVisibilityType_Enum.IsArray, "{InternalName}_ColumnsFilterSection", true)]
	[Generator.ControlDef(GRID_SETTINGS_CONTAINER, ControlType_Enum.IsAccesor, ControlVisibilityType_Enum.IsArray, "{InternalName}_GridSettingsContainer", true)]
	[Generator.IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
	[Generator.IconDef(MANDATORY_SDT_ITEM, "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
	[Generator.IconDef(INVISIBLE_SDT_ITEM, "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
	[Generator.IconDef(SDT_ITEM_SAME_ROW, "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
	[Generator.IconDef(SDT_ITEM_SAME_ROW_REQUIRED, "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
	[MethodDef(K2B_DYNAMIC_COMBO_SET_VALUES_METHOD, MethodType_Enum.IsSubroutine, MethodVisibilityType_Enum.IsArray, "'{InternalName}_SetValues'", true)]
	[MethodDef(K2B_DYNAMIC_COMBO_CREATE_ITEM_METHOD, MethodType_Enum.IsMethod, MethodVisibilityType_Enum.IsArray, "&{InternalName}.CreateItem", true)]
	[Generator.VariableDef(K2B_DYNAMIC_COMBO_VALUE, VariableVisibilityType_Enum.IsVariable, "{InternalName}_DynamicComboValue", true)]
	[Generator.VariableDef(K2B_DYNAMIC_COMBO_VALUES, VariableVisibilityType_Enum.IsVariable, "{InternalName}_DynamicComboValues", true)]
	[Generator.VariableDef(K2B_DYNAMIC_COMBO_CATEGORY_VALUE, VariableVisibilityType_Enum.IsVariable, "{InternalName}_DynamicComboCategoryValue", true)]
	[Generator.VariableDef(K2B_DYNAMIC_COMBO_SOURCE_DPITEM_VARIABLE, VariableVisibilityType_Enum.IsVariable, "{InternalName}_SourceDPItem", true)]
	[Generator.VariableDef(IS_VISIBLE_SDT_VARIABLE, VariableVisibilityType_Enum.IsVariable, "IsVisibleSDTVar_{InternalName}", true)]
	[Generator.VariableDef(GRID_KEY_SDT_VARIABLE, VariableVisibilityType_Enum.IsVariable, "GridKey_{InternalName}", true)]
	[Generator.VariableDef(ROW_SELECTION_VARIABLE, VariableVisibilityType_Enum.IsVariable, "S_{InternalName}", true)]
	[Generator.VariableDef(SELECTION_SUMMARY_VARIABLE, VariableVisibilityType_Enum.IsVariable, "SelectionSummary_{InternalName}", true)]
	[Generator.VariableDef(MATCH_COUNT, VariableVisibilityType_Enum.IsVariable, "{InternalName}_MatchCount", true)]
	[Generator.VariableDef(ITERATOR_VARIABLE, VariableVisibilityType_Enum.IsVariable, "{InternalName}_Iterator", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		#region Constants
		// Colon-separated list of property names; it is handed to NodeDefinition as
		// CaptionProperties.
		internal const string NodeCaptionProperties = "SDT:Field";
		// Colon-separated list of property names; it is handed to NodeDefinition as
		// ImageProperties.
		internal const string NodeImageProperties = "ElementRelativePosition:Visible:Required";
		// Given to NodeDefinition as the description shown for the internal name.
		private const string INTERNAME_DESCRIPTION = "Name";
		// The public constants below are the keys shared between the attributes and the code.
		// Renaming a value requires the matching ControlDef, IconDef, MethodDef or VariableDef and
		// every FormVariable that uses it to agree, or lookups by key stop matching.
		public const string CONTROL_SDT_VARIABLE = "Variable";
		public const string TABLE_CONTAINER = "TableContainer";
		public const string ITERATOR_VARIABLE = "Iterator";
		public const string LEFT_TEXT = "LeftText";
		public const string RIGHT_TEXT = "RightText";
		public const string CONTEXT_HELP_IMAGE = "ContextHelpImage";
		public const string REQUIRED_TEXTBLOCK = "RequiredTextBlock";
		public const string SDT_ITEM_SAME_ROW = "SDTItemSameRow";
		public const string SDT_ITEM_SAME_ROW_REQUIRED = "SDTItemSameRowRequired";
		public const string INVISIBLE_SDT_ITEM = "InvisibleSDTItem";
		public const string MANDATORY_SDT_ITEM = "SDTItemRequired";
		// Keys for the dynamic combo variables; these four are declared only through VariableDef
		// attributes.
		public const string K2B_DYNAMIC_COMBO_VALUE = "K2BDynamicComboValue";
		public const string K2B_DYNAMIC_COMBO_VALUES = "K2BDynamicComboValues";
		public const string K2B_DYNAMIC_COMBO_CATEGORY_VALUE = "K2BDynamicComboCategoryValue";
		public const string K2B_DYNAMIC_COMBO_SOURCE_DPITEM_VARIABLE = "K2BDynamicComboSourceDPItem";
		public const string CONTROL_LABEL = "Label";
		// Keys for the dynamic combo subroutine and the CreateItem method, declared through
		// MethodDef attributes.
		public const string K2B_DYNAMIC_COMBO_SET_VALUES_METHOD = "LanviRaDynamicComboSetValues";
		public const string K2B_DYNAMIC_COMBO_CREATE_ITEM_METHOD = "LanviRaDynamicComboCreateItem";
		public const string IS_VISIBLE_SDT_VARIABLE = "IsVisibleSDTVariable";
		public const string GRID_KEY_SDT_VARIABLE = "GridKeySDT";
		public const string RUN_TIME_SELECTOR_TEXTBLOCK = "RunTimeSelectorTextBlock";
		public const string COLUMNS_FILTER_SECTION = "ColumnsFilterSection";
		public const string ROW_SELECTION_VARIABLE = "RowSelectionVariable";
		public const string SELECTION_SUMMARY_VARIABLE = "SelectionSummaryVariable";
		public const string MATCH_COUNT = "MatchCount";
		public const string GRID_SETTINGS_CONTAINER = "GridSettingsContainer";
		#endregion

		#region Items properties
		// Browsable(false) keeps this list out of the property grid, and NotShownInDocumentation
		// keeps it out of the generated documentation.
		[Browsable(false)]
		[NotShownInDocumentation]
		public IEnumerable<Type> Composites
		{
			// This is an iterator, so Readonly is read each time the sequence is enumerated rather
			// than once when the property is fetched.
			get
			{
				yield return typeof(ControlInfoNode);
				// PopOverNode is accepted as a child only while the node is read-only. A writable
				// node offers ControlInfoNode alone.
				if (Readonly) yield return typeof(PopOverNode);
			}
		}

		/// <summary>
		/// Returns the IsVisible, grid key, row selection and selection summary variables this item needs.
		/// </summary>
		[NotShownInDocumentation]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// This is an iterator, so no condition is evaluated until the caller enumerates it. It
			// yields between zero and four variables, always in this order: IsVisible, grid key,
			// row selection, summary. An invisible node never gets the IsVisible variable, even
			// when NeedsIsVisibleVariable is true.
			if (Visible && NeedsIsVisibleVariable())
			{
				Variable isVisibleVariable = new Variable(varPart);
				// The IsVisible flag is a plain Boolean, unlike the other three variables, which
				// take their type from the SDT item.
				isVisibleVariable.Type = eDBType.Boolean;
				yield return new FormVariable(isVisibleVariable, IS_VISIBLE_SDT_VARIABLE);
			}
			//Generates the grid key variable
			if (SelectedKey && NeedShowGridKey)
			{
				// The grid key requires both SelectedKey and NeedShowGridKey. Its type is copied
				// from the SDT item so that it can hold the key's value.
				Variable gridKeyVariable = new Variable(varPart);
				DefineVariableBasedOnSDTITem(gridKeyVariable);
				yield return new FormVariable(gridKeyVariable, GRID_KEY_SDT_VARIABLE);
			}

			// The row selection variable is typed like the SDT item, the same way as the grid key
			// variable.
			if (GenerateRowSelectionVariable)
			{
				Variable var = new Variable(varPart);
				DefineVariableBasedOnSDTITem(var);
				yield return new FormVariable(var, ROW_SELECTION_VARIABLE);
			}

			// Summary variable, only when the parent grid includes this item in its summary.
			BaseGridNode baseGridNode = GetParent<BaseGridNode>();

			// A node with no BaseGridNode ancestor gets no summary variable. It gets one only when
			// that grid's summary contains this very item.
			if (baseGridNode != null && baseGridNode.ContainsGridItemInSummary(this))
			{
				// The summary variable shares the item's definition so that it can hold the
				// summarized value.
				Variable summaryVariable = new Variable(varPart);
				DefineVariableBasedOnSDTITem(summaryVariable);
				yield return new FormVariable(summaryVariable, SELECTION_SUMMARY_VARIABLE);
			}
		}
		#endregion
	}
}
