/*
 * Supplies the form variables that one SDT variable node adds to a generated panel, as part of the
 * partial SDTVariableNode class. GetVariables checks four independent conditions in a fixed order:
 * visibility, selected grid key, row selection, and membership in the parent grid's selection
 * summary. Each condition that holds yields one FormVariable tagged with a key that matches a
 * VariableDef attribute on the class. Results are produced lazily, so the node's flags and its
 * parent grid are read only when a caller enumerates.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.UDMMetadataHelper;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common;
using Artech.Common.Helpers.Structure;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDTDesign;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Types.Common;
using Jalnora.SELDAZO.ObjectDesigner.Dynamic;
using Jalnora.SELDAZO.ObjectDesigner.Generator.WebLanguage;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using System.Linq.Expressions;
using Jalnora.SELDAZO.ObjectDesigner.Generator.BPMLanguage;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The keys declared here tie generated names to templates built on the node's internal name.
	// GetVariables refers to its variables only through these keys, so renaming a key on either
	// side breaks the link.
	[NodeDefinition("SDTVariable", false,
		"LanviRa.Resources.Icons, SDT", typeof(Icons),
		InternalNameDescription = "Name",
		InternalNameVisible = false,
		CaptionProperties = "SDT:Field",
		ImageProperties = "ElementRelativePosition:Visible:Required")]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
	[ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.IfUsed, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.IfUsed, "{InternalName}_var_LeftText", true)]
	[ControlDef("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.IfUsed, "SDTVar_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.IfUsed, "{InternalName}_var_RightText", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.IfUsed, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.IfUsed, "SelectionSummary_{InternalName}", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.IfUsed, "{InternalName}_MatchCount", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.IfUsed, "{InternalName}_Iterator", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.IfUsed, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.IfUsed, "GridKey_{InternalName}", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.IfUsed, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.IfUsed, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.IfUsed, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.IfUsed, "{InternalName}_SourceDPItem", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Function, MethodVisibilityType_Enum.IfUsed, "&{InternalName}.CreateItem", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Procedure, MethodVisibilityType_Enum.IfUsed, "'{InternalName}_SetValues'", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.IfUsed, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.IfUsed, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.IfUsed, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.IfUsed, "Table_Container_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.IfUsed, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.IfUsed, "{InternalName}_GridSettingsContainer", true)]
	public partial class SDTVariableNode : BaseDesignerNode,
		IElementRelativePosition,
		IWebFormGenerator,
		INodeIsVisibleProperty,
		IVariablesGenerator,
		INodeGetDefaultValue,
		IGridSDTVariableNode,
		IGetAvailableConditionalColumnClasses,
		IMethodsGenerator,
		ICustomizableColumn,
		IVariablesDefinitionGenerator,
		IStandardGridDataColumn
	{
		#region Methods
		// Because this is an iterator, nothing runs until enumeration, and each enumeration
		// re-reads the flags and builds new Variable objects. With every condition true it yields
		// four variables, and with none true it yields an empty sequence rather than null. The
		// same varPart is passed to every Variable constructor.
		public IEnumerable<FormVariable> GetVariables(string varPart=null)
		{
			// Both checks must pass. A node that is not Visible gets no IsVisibleSDTVariable even
			// when NeedsIsVisibleVariable returns true.
			if (this.Visible && NeedsIsVisibleVariable())
			{
				Variable varIsVisible = new Variable(varPart);
				// Only this variable gets an explicit type, BOOLEAN, since it holds a flag rather
				// than a copy of the SDT item.
				varIsVisible.Type = eDBType.BOOLEAN;
				yield return new FormVariable(varIsVisible, "IsVisibleSDTVariable");
			}

			// SelectedKey and NeedShowGridKey must both be set for the grid key variable to be
			// emitted.
			if (this.SelectedKey && this.NeedShowGridKey)
			{
				Variable variable = new Variable(varPart);
				// This variable, the row selection variable and the selection summary variable are
				// all shaped by DefineVariableBasedOnSDTITem. A change to that helper therefore
				// affects all three alike.
				this.DefineVariableBasedOnSDTITem(variable);
				yield return new FormVariable(variable, "GridKeySDT");
			}

			// This check does not depend on the earlier ones, so a node can get a row selection
			// variable with or without a grid key variable.
			if (this.GenerateRowSelectionVariable)
			{
				Variable varRowSelection = new Variable(varPart);
				this.DefineVariableBasedOnSDTITem(varRowSelection);
				yield return new FormVariable(varRowSelection, "RowSelectionVariable");
			}

			// A node that is not inside any BaseGridNode gets null here, and the null check skips
			// the summary variable instead of throwing.
			BaseGridNode grid = this.GetParent<BaseGridNode>();
			// The summary variable is emitted only when the parent grid reports this node as one
			// of its summary items.
			if (grid != null && grid.ContainsGridItemInSummary(this))
			{
				Variable varSelectionsSummary = new Variable(varPart);
				this.DefineVariableBasedOnSDTITem(varSelectionsSummary);
				yield return new FormVariable(varSelectionsSummary, "SelectionSummaryVariable");
			}
		}
		#endregion
	}
}
