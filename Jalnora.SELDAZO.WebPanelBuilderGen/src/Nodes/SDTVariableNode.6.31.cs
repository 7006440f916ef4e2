/*
 * Declares, for a designer node tied to a structured-data variable, the form controls and
 * variables it owns, and yields the extra form variables the web form needs. Each yielded
 * FormVariable carries a key string that matches the first argument of one VariableDef attribute
 * on the class, which links the variable to that attribute's name pattern. Whether each variable
 * is produced depends on the node's own members and on its grid parent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef and VariableDef pairs a key with a name pattern, and the {InternalName}
	// placeholder in the pattern makes the generated names differ from one node instance to the
	// next.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
				  CaptionProperties = "SDT:Field",
				  InternalNameDescription = "Name",
                  InternalNameVisible = false)]
	[ControlDef("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, 
									IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,
									IVariablesGenerator, IGridSDTVariableNode, IGridItem,
									IGetAvailableConditionalColumnClasses
	{
		// This is an iterator, so the conditions are checked only when the caller enumerates it
		// and reflect the node's state at that moment. It yields between zero and four variables,
		// always in this order.
		public IEnumerable<FormVariable> GetVariables()
		{
			// Both conditions must hold, so no visibility flag is produced when Visible is false.
			if (Visible && NeedsIsVisibleVariable())
			{
				Variable isVisibleVariable = new Variable(varParts);
				// The visibility flag is a plain Boolean, while the other three variables get
				// their type from DefineVariableBasedOnSDTITem.
				isVisibleVariable.Type = eDBType.Boolean;
				yield return new FormVariable(isVisibleVariable, "IsVisibleSDTVariable");
			}

			// Both conditions are joined by &&, so if either is false the key variable is skipped.
			if (SelectedKey && NeedShowGridKey)
			{
				Variable keyVariable = new Variable(varParts);
				DefineVariableBasedOnSDTITem(keyVariable);
				yield return new FormVariable(keyVariable, "GridKeySDT");
			}

			if (GenerateRowSelectionVariable)
			{
				Variable selectedVariable = new Variable(varParts);
				DefineVariableBasedOnSDTITem(selectedVariable);
				yield return new FormVariable(selectedVariable, "RowSelectionVariable");
			}

			// The BaseGridNode returned by GetParent decides this case, and ShowSelectionSummary
			// receives this node. When GetParent returns null, the && short-circuits and no
			// summary variable is yielded.
			BaseGridNode currentGrid = GetParent<BaseGridNode>();
			if (currentGrid != null && currentGrid.ShowSelectionSummary(this))
			{
				Variable selectionSummaryVariable = new Variable(varParts);
				DefineVariableBasedOnSDTITem(selectionSummaryVariable);
				yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
			}
		}
	}
 }
