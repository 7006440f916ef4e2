/*
 * Supplies the extra form variables that an SDT variable node in a web panel needs, through a lazy
 * iterator that yields each one only when the node's own flags or its enclosing grid call for it.
 * Each yielded FormVariable pairs a new Variable built from the node's varParts with a key that
 * matches one of the VariableDef attributes on the class, which give its naming pattern.
 */
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Collections.Generic;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each ControlDef and VariableDef is the key that generators use;
	// GetFormVariables uses all four VariableDef keys.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("ContextHelpImage", ControlType_Enum.Text, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("TableContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.ReadOnly, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.ReadOnly, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Text, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.ReadOnly, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Text, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_var_RightText", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.ReadOnly, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ReadOnly, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.ReadOnly, "GridKey_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Text, ControlVisibilityType_Enum.ReadOnly, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Text, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_var_LeftText", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ReadOnly, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Text, ControlVisibilityType_Enum.ReadOnly, "SDTVar_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// The checks run only when the result is enumerated. Up to four variables come out, in a
		// fixed order: visibility, grid key, row selection, then selection summary.
		IEnumerable<FormVariable> IVariablesGenerator.GetFormVariables()
		{
			SDTVariableNode webNode = this;
			if (webNode.Visible && webNode.NeedsIsVisibleVariable())
			{
				Variable variable = new Variable(webNode.varParts);
				// The visibility flag is a plain boolean, unlike the later variables, which copy
				// the SDT item's type.
				variable.Type = eDBType.BOOLEAN;
				FormVariable isVisibleVariable = new FormVariable(variable, "IsVisibleSDTVariable");

				yield return isVisibleVariable;
			}
			if (webNode.SelectedKey && webNode.NeedShowGridKey)
			{
				Variable e = new Variable(webNode.varParts);
				// Typed after the SDT item, so the grid key holds a value of the same kind as the
				// field.
				webNode.DefineVariableBasedOnSDTITem(e);
				FormVariable f = new FormVariable(e, "GridKeySDT");
				yield return f;
			}
			if (webNode.GenerateRowSelectionVariable)
			{
				Variable d = new Variable(webNode.varParts);
				webNode.DefineVariableBasedOnSDTITem(d);
				FormVariable f = new FormVariable(d, "RowSelectionVariable");
				yield return f;
			}
			BaseGridNode c = webNode.GetParent<BaseGridNode>();
			// With no enclosing grid there is no selection summary, so enumeration ends here;
			// variables already yielded stay in the result.
			if (c == null)
			{
				yield break;
			}
			// The grid decides for each node whether a summary variable is required.
			if (!c.NeedsSelectionSummary(webNode))
			{
				yield break;
			}
			Variable g = new Variable(webNode.varParts);
			webNode.DefineVariableBasedOnSDTITem(g);
			FormVariable summary = new FormVariable(g, "SelectionSummaryVariable");
			yield return summary;
		}
	}
}
