/*
 * Declares the form variables that an SDT variable node adds to its web panel. A lazy iterator
 * checks the node's own flags and its enclosing grid, and yields zero to four variables in a fixed
 * order: visibility, grid key, row selection, selection summary. Each variable is tagged with a
 * key that matches the first argument of one of the class's VariableDef attributes.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Layout;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.LanviRaControlsNodeDefinitions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Webform;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Helpers;
using Artech.Common.Properties;
using Artech.Architecture.Common.Description;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Types;
using Artech.Architecture.Common.Forms;
using Artech.Common.Forms;
using Artech.Architecture.Common.WebPanel;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Services;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Interop;
using System.Drawing.Design;
using System.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Definitions;
using System.Collections;
using Jalnora.SELDAZO.Common.ExtensionMethods;
using Artech.Common.Helpers.Structure;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef and VariableDef attributes below give each control and variable a name
	// template built from the node's InternalName. The four VariableDef keys are the same strings
	// that GenerateVariables attaches to its FormVariable results.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false,  InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("TableContainer", ControlType_Enum.AttributeTextBlock, ControlVisibilityType_Enum.ApplicationDefined, "Table_Container_{InternalName}" , true)]
	[ControlDef("Variable", ControlType_Enum.AttributeTextBlock, ControlVisibilityType_Enum.ApplicationDefined, "SDTVar_{InternalName}" , true)]
	[ControlDef("Label", ControlType_Enum.AttributeTextBlock, ControlVisibilityType_Enum.ApplicationDefined, "TextBlock_var_{InternalName}" , true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.AttributeTextBlock, ControlVisibilityType_Enum.ApplicationDefined, "TextBlock_var_Required_{InternalName}" , true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.AttributeTextBlock, ControlVisibilityType_Enum.ApplicationDefined, "{InternalName}_var_ContextHelpImage" , true)]
	[ControlDef("RightText", ControlType_Enum.AttributeTextBlock, ControlVisibilityType_Enum.ApplicationDefined, "{InternalName}_var_RightText" , true)]
	[ControlDef("LeftText", ControlType_Enum.AttributeTextBlock, ControlVisibilityType_Enum.ApplicationDefined, "{InternalName}_var_LeftText" , true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.AttributeTextBlock, ControlVisibilityType_Enum.ApplicationDefined, "{InternalName}_ColumnsFilterSection" , true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.AttributeTextBlock, ControlVisibilityType_Enum.ApplicationDefined, "RunTimeSelector_TextBlock_{InternalName}" , true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.ApplicationDefined, "IsVisibleSDTVar_{InternalName}" , true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.ApplicationDefined, "GridKey_{InternalName}" , true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ApplicationDefined, "S_{InternalName}" , true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ApplicationDefined, "SelectionSummary_{InternalName}" , true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{

		// Each check runs only when the caller enumerates the result. Each variable is bound to
		// varParts but left unnamed here; the key passed to FormVariable identifies it.
		public IEnumerable<FormVariable> GenerateVariables(VariablesPart varParts)
		{
			SDTVariableNode currentSdtNode = this;
			
			// Both conditions must hold, so a hidden node never gets a visibility flag, even if
			// NeedsIsVisibleVariable would return true.
			if (currentSdtNode.Visible && currentSdtNode.NeedsIsVisibleVariable())
			{
				Variable isVisibleVariable = new Variable(varParts);
				// The visibility flag is the only variable with a fixed type. The other three take
				// their type from the SDT item.
				isVisibleVariable.Type = eDBType.Boolean;
				yield return new FormVariable(isVisibleVariable, "IsVisibleSDTVariable");
			}
			// The grid key is produced only when the node is the selected key and the grid key is
			// also meant to be shown. Either flag alone yields nothing.
			if (currentSdtNode.SelectedKey && currentSdtNode.NeedShowGridKey)
			{
				Variable gridKeyVariable = new Variable(varParts);
				// DefineVariableBasedOnSDTITem shapes the variable after this node's SDT item, so
				// the grid key carries the same data type as the column it identifies.
				currentSdtNode.DefineVariableBasedOnSDTITem(gridKeyVariable);
				yield return new FormVariable(gridKeyVariable, "GridKeySDT");
			}
			if (currentSdtNode.GenerateRowSelectionVariable)
			{
				Variable rowSelectionVariable = new Variable(varParts);
				// The row selection variable is shaped by the same helper, so its type matches the
				// grid key variable.
				currentSdtNode.DefineVariableBasedOnSDTITem(rowSelectionVariable);
				yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
			}
			// The result is null when the node has no BaseGridNode ancestor, and then no summary
			// variable is produced.
			BaseGridNode grid = currentSdtNode.GetParent<BaseGridNode>();
			// The grid decides whether a summary is needed for this specific node, so the choice
			// can differ between columns of the same grid.
			if (grid != null && grid.NeedsSelectionSummaryVariable(currentSdtNode))
			{
				Variable summaryVariable = new Variable(varParts);
				currentSdtNode.DefineVariableBasedOnSDTITem(summaryVariable);
				yield return new FormVariable(summaryVariable, "SelectionSummaryVariable");
			}
		}
    }

}
