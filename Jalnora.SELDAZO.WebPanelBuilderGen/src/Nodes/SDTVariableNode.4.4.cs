/*
 * Supplies part of a designer node for an SDT variable: its metadata attributes and the set of
 * variables it adds to a variables part. The attributes register the node kind, its icons, and
 * name patterns built from {InternalName} for the helper variables, methods and controls it may
 * own. The variables generator then decides which helper variables this node needs, based on its
 * own flags and on the grid that contains it. Each variable it yields carries a key that matches
 * one of the VariableDef entries declared above the class.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
#pragma warning disable 612, 618

	// Each VariableDef, MethodDef and ControlDef pairs a key with a name pattern, so a node whose
	// InternalName is Customer gets, for example, a control named SDTVar_Customer and a variable
	// named GridKey_Customer.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required", InternalNameDescription = "Name", InternalNameVisible = false)]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
	[VariableDef("Iterator", VariableVisibilityType_Enum.WithoutDesignerField, "{InternalName}_Iterator", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.WithoutDesignerField, "GridKey_{InternalName}", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.WithoutDesignerField, "{InternalName}_MatchCount", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.WithoutDesignerField, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.WithoutDesignerField, "SelectionSummary_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.WithoutDesignerField, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.WithoutDesignerField, "{InternalName}_SourceDPItem", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.WithoutDesignerField, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.WithoutDesignerField, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.WithoutDesignerField, "{InternalName}_DynamicComboValues", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Reference, MethodVisibilityType_Enum.Neither, "&{InternalName}.CreateItem", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Source, MethodVisibilityType_Enum.Neither, "'{InternalName}_SetValues'", true)]
	[ControlDef("Label", ControlType_Enum.GXUserControl, ControlVisibilityType_Enum.Endpoint, "TextBlock_var_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.GXUserControl, ControlVisibilityType_Enum.Endpoint, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("LeftText", ControlType_Enum.GXUserControl, ControlVisibilityType_Enum.Endpoint, "{InternalName}_var_LeftText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.GXUserControl, ControlVisibilityType_Enum.Endpoint, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.GXUserControl, ControlVisibilityType_Enum.Endpoint, "{InternalName}_var_RightText", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.GXUserControl, ControlVisibilityType_Enum.Endpoint, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.GXUserControl, ControlVisibilityType_Enum.Endpoint, "SDTVar_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.GXUserControl, ControlVisibilityType_Enum.Endpoint, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.GXUserControl, ControlVisibilityType_Enum.Endpoint, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.GXUserControl, ControlVisibilityType_Enum.Endpoint, "{InternalName}_ColumnsFilterSection", true)]
	public partial class SDTVariableNode : BaseDesignerNode,
		IElementRelativePosition,
		IWebFormGenerator,
		IAbstractWebFormGenerator,
		INodeIsVisibleProperty,
		INodeGetDefaultValue,
		IVariablesGenerator,
		IGridSDTVariableNode,
		IGridItem,
		IGetAvailableConditionalColumnClasses,
		ICustomizableColumn,
		IMethodsGenerator,
		IVariablesDefinitionGenerator,
		IStandardGridDataColumn,
		IStandardGridColumn
	{
		// Lazy iterator: the checks run only when the caller enumerates, and each of the four
		// checks is independent, so it yields between zero and four variables in this fixed order.
		// For example, a node that is visible and needs the visibility flag, is a selected key
		// with NeedShowGridKey false, generates row selection, and has no grid parent yields
		// IsVisibleSDTVariable, then RowSelectionVariable.
		IEnumerable<FormVariable> IVariablesGenerator.GeneratedVariables(VariablesPart varPart)
		{
			// A node that is not visible gets no visibility variable, even when
			// NeedsIsVisibleVariable returns true.
			if (Visible && NeedsIsVisibleVariable())
			{
				Variable variable = new Variable(varPart);
				// The visibility flag is a plain boolean, not typed from the SDT item as the later
				// variables are.
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "IsVisibleSDTVariable");
			}

			// Both flags must hold; a selected key alone does not produce the GridKeySDT variable.
			if (SelectedKey && NeedShowGridKey)
			{
				Variable variable = new Variable(varPart);
				// This variable and the next two take their type from
				// DefineVariableBasedOnSDTITem, so they are typed alike.
				DefineVariableBasedOnSDTITem(variable);
				yield return new FormVariable(variable, "GridKeySDT");
			}

			if (GenerateRowSelectionVariable)
			{
				Variable variable = new Variable(varPart);
				DefineVariableBasedOnSDTITem(variable);
				yield return new FormVariable(variable, "RowSelectionVariable");
			}

			// GetParent can return null when the node is not inside a BaseGridNode; the null check
			// then skips the summary variable instead of failing.
			var parent = GetParent<BaseGridNode>();
			// The summary variable is produced only when the parent grid lists this node as an
			// item of its selection summary.
			if (parent != null && parent.ContainsGridItemInSummary(this))
			{
				Variable variable = new Variable(varPart);
				DefineVariableBasedOnSDTITem(variable);
				yield return new FormVariable(variable, "SelectionSummaryVariable");
			}
		}
	}

#pragma warning restore 612, 618
}
