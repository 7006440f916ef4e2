/*
 * Contributes to SDTVariableNode the form variables the web panel generator should create for this
 * node. The class attributes declare theme-class controls and variables whose names are templates
 * built from the node's internal name. FormVariables yields up to four variables, each tagged with
 * one of the VariableDef names and each only when its own condition holds. Because it is an
 * iterator, no variable is built until the caller enumerates the result, and they come out in a
 * fixed order: visibility, grid key, row selection, selection summary.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;

using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.WebPanelBuilderGen.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Column.Conditional;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Utilities;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Helpers;
using System.Collections;
using Artech.Common.Helpers.ErrorContainer;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The four VariableDef names declared here are the same strings FormVariables passes as the
	// second FormVariable argument.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible =false, InternalNameDescription="Name", CaptionProperties = "SDT:Field" )]
	[ControlDef("RightText", ControlType_Enum.ThemeClassDefinition, ControlVisibilityType_Enum.External, "{InternalName}_var_RightText")]
	[ControlDef("LeftText", ControlType_Enum.ThemeClassDefinition, ControlVisibilityType_Enum.External, "{InternalName}_var_LeftText")]
	[ControlDef("ContextHelpImage", ControlType_Enum.ThemeClassDefinition, ControlVisibilityType_Enum.External, "{InternalName}_var_ContextHelpImage")]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.ThemeClassDefinition, ControlVisibilityType_Enum.External, "RunTimeSelector_TextBlock_{InternalName}")]
	[ControlDef("RequiredTextBlock", ControlType_Enum.ThemeClassDefinition, ControlVisibilityType_Enum.External, "TextBlock_var_Required_{InternalName}")]
    [ControlDef("TableContainer", ControlType_Enum.ThemeClassDefinition, ControlVisibilityType_Enum.External, "Table_Container_{InternalName}")]
	[ControlDef("Label", ControlType_Enum.ThemeClassDefinition, ControlVisibilityType_Enum.External, "TextBlock_var_{InternalName}")]
	[ControlDef("Variable", ControlType_Enum.ThemeClassDefinition, ControlVisibilityType_Enum.External, "SDTVar_{InternalName}")]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.ThemeClassDefinition, ControlVisibilityType_Enum.External, "{InternalName}_ColumnsFilterSection")]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.External, "S_{InternalName}")]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.External, "IsVisibleSDTVar_{InternalName}")]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.External, "GridKey_{InternalName}")]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.External, "SelectionSummary_{InternalName}")]
	#region Properties

	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses
	{
		#region Variables
		/// <summary>
		/// Visibility, grid key, row selection and selection summary variables
		/// </summary>
		IEnumerable<FormVariable> IVariablesGenerator.FormVariables(VariablesPart varParts)
		{
			// Both conditions must hold, so a hidden node gets no visibility variable even when
			// NeedsIsVisibleVariable returns true.
			if (Visible && NeedsIsVisibleVariable())
			{
				Variable isVisibleVariable = new Variable(varParts);
				// Only this variable gets a fixed Boolean type; the other three get their
				// definition from DefineVariableBasedOnSDTITem.
				isVisibleVariable.Type = eDBType.Boolean;
				yield return new FormVariable(isVisibleVariable, "IsVisibleSDTVariable");
			}
			if (SelectedKey && NeedShowGridKey)
			{
				Variable gridKeyVariable = new Variable(varParts);
				// The grid key, row selection and summary variables all go through the same
				// helper, so each gets the same definition for this node.
				DefineVariableBasedOnSDTITem(gridKeyVariable);
				yield return new FormVariable(gridKeyVariable, "GridKeySDT");
			}
			// Unlike the grid key, this depends on a single flag, so a row selection variable can
			// be produced without a grid key.
			if (GenerateRowSelectionVariable)
			{
				Variable rowSelectionVariable = new Variable(varParts);
				DefineVariableBasedOnSDTITem(rowSelectionVariable);
				yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
			}
			// A node with no BaseGridNode ancestor gets a null here and yields no summary
			// variable, which ends the sequence early.
			BaseGridNode grid = GetParent<BaseGridNode>();
			if (grid != null && grid.ContainsGridItemInSummary(this))
			{
				Variable selectionSummaryVariable = new Variable(varParts);
				DefineVariableBasedOnSDTITem(selectionSummaryVariable);
				yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
			}
		}
		#endregion
	}
	#endregion
}
