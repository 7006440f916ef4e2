/*
 * Declares the hidden variables and literal controls that a designer node for an SDT variable adds
 * to a generated web form, and yields the variables it needs. Each attribute pairs a key with a
 * name template built from the node's InternalName. CreateVariables returns FormVariable objects
 * tagged with those keys, so each variable can be matched to its template. Which variables are
 * yielded depends on the node's visibility, key and selection settings and on its parent grid.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Atts = Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first string of each VariableDef reappears as the second argument to FormVariable in
	// CreateVariables, so the two must be kept in step.
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Hidden, "GridKey_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Hidden, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Hidden, "SelectionSummary_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Hidden, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Literal, ControlVisibilityType_Enum.Hidden, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Literal, ControlVisibilityType_Enum.Hidden, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Literal, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Literal, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Literal, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("TableContainer", ControlType_Enum.Literal, ControlVisibilityType_Enum.Hidden, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Literal, ControlVisibilityType_Enum.Hidden, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Literal, ControlVisibilityType_Enum.Hidden, "SDTVar_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{

		// As an iterator, this runs only when enumerated, and the conditions are read at that
		// time. It yields zero to four variables, always in the order IsVisible, GridKey,
		// RowSelection, SelectionSummary.
		public IEnumerable<FormVariable> CreateVariables(VariablesPart varParts)
		{
			Variable variable;
			// The loop and switch only fix the order of the three checks: i takes 0, 1 and 2 once
			// each.
			for (int i = 0; i < 3; i++)
			{
				switch (i)
				{
					case 0:
						if (this.Visible && this.NeedsIsVisibleVariable())
						{
							variable = new Variable(varParts);
							// The visibility flag is a plain Boolean. The other three variables
							// take their type from the SDT item.
							variable.Type = eDBType.Boolean;
							yield return new FormVariable(variable, "IsVisibleSDTVariable");
						}
						break;
					case 1:
						if (this.SelectedKey && this.NeedShowGridKey)
						{
							variable = new Variable(varParts);
							this.DefineVariableBasedOnSDTITem(variable);
							yield return new FormVariable(variable, "GridKeySDT");
						}
						break;
					case 2:
						if (this.GenerateRowSelectionVariable)
						{
							variable = new Variable(varParts);
							this.DefineVariableBasedOnSDTITem(variable);
							yield return new FormVariable(variable, "RowSelectionVariable");
						}

						// Case 2 can yield twice. The summary variable is independent of the row
						// selection flag and needs a parent grid that lists this node in its
						// selection summary. With no grid parent, the summary variable is skipped.
						BaseGridNode gridNode = this.GetParent<BaseGridNode>();
						if (gridNode != null)
						{
							if (gridNode.ShowInSelectionSummary(this))
							{
								Variable fVariable = new Variable(varParts);
								this.DefineVariableBasedOnSDTITem(fVariable);
								yield return new FormVariable(fVariable, "SelectionSummaryVariable");
							}
						}

						break;
				}
			}
		}
	}
}
