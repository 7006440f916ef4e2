/*
 * Declares, through attributes, the controls and variables an SDT variable node can contribute to
 * a generated web panel, each with a name template built around {InternalName}. It also adds two
 * members to the partial class. One lists the node types that may be attached as conditional
 * column classes. The other yields form variables, each tagged with a key that matches one of the
 * VariableDef entries declared below. Both members are iterators, so their conditions are checked
 * only when the caller enumerates the result.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;
using Artech.Genexus.Common.UIInfoInterfaces;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Controls
	// The fourth argument is the name template, with {InternalName} marking where the node's
	// internal name is placed.
	[ControlDef("RequiredTextBlock", ControlType_Enum.Textblock, ControlVisibilityType_Enum.StaticText, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Textblock, ControlVisibilityType_Enum.StaticText, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Textblock, ControlVisibilityType_Enum.StaticText, "Table_Container_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Textblock, ControlVisibilityType_Enum.StaticText, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Textblock, ControlVisibilityType_Enum.StaticText, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Textblock, ControlVisibilityType_Enum.StaticText, "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Textblock, ControlVisibilityType_Enum.StaticText, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.Textblock, ControlVisibilityType_Enum.StaticText, "{InternalName}_var_RightText", true)]
	#endregion
	#region Variables
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ServerUser, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.ServerUser, "IsVisibleSDTVar_{InternalName}", true)]
	#endregion
	#region Grid Customization
	[ControlDef("GridSettingsContainer", ControlType_Enum.Textblock, ControlVisibilityType_Enum.StaticText, "{InternalName}_GridSettingsContainer", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ServerUser, "SelectionSummary_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Textblock, ControlVisibilityType_Enum.StaticText, "{InternalName}_ColumnsFilterSection", true)]
	#endregion
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.ServerUser, "GridKey_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn
	{
		public IEnumerable<Type> GetAvailableConditionalColumnClasses()
		{
			// ControlInfoNode is offered to every node, while PopOverNode is added only for
			// read-only nodes, so an editable SDT variable yields one type and a read-only one
			// yields two.
			yield return typeof(ControlInfoNode);
			if(Readonly)
				yield return typeof(PopOverNode);
		}

		// Each block creates a fresh Variable from the same varParts and checks its condition
		// independently, so zero to four variables come out, always in the order visibility, grid
		// key, row selection, selection summary.
		public IEnumerable<FormVariable> GenerateVariables(string varParts)
		{
			if(Visible && NeedsIsVisibleVariable())
			{
				Variable v = new Variable(varParts);
				// The visibility flag is typed directly as BOOLEAN, unlike the other three, which
				// take their definition from DefineVariableBasedOnSDTITem.
				v.Type = eDBType.BOOLEAN;
				yield return new FormVariable(v, "IsVisibleSDTVariable");
			}
			// Both SelectedKey and NeedShowGridKey must be true before a grid key variable is
			// produced.
			if(SelectedKey && NeedShowGridKey)
			{
				Variable v = new Variable(varParts);
				DefineVariableBasedOnSDTITem(v);
				yield return new FormVariable(v, "GridKeySDT");
			}
			if(GenerateRowSelectionVariable)
			{
				Variable v = new Variable(varParts);
				DefineVariableBasedOnSDTITem(v);
				yield return new FormVariable(v, "RowSelectionVariable");
			}
			var parent = GetParent<BaseGridNode>();
			// When no BaseGridNode ancestor is found, the null check short-circuits before
			// ContainsGridItemInSummary is called, and no summary variable is produced.
			if(parent != null && parent.ContainsGridItemInSummary(this))
			{
				Variable v = new Variable(varParts);
				DefineVariableBasedOnSDTITem(v);
				yield return new FormVariable(v, "SelectionSummaryVariable");
			}
		}
	}
}
