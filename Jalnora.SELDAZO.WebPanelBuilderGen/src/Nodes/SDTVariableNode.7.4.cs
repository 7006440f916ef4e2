/*
 * Supplies the form variables an SDT variable node needs, as one part of the partial
 * SDTVariableNode class. The class attributes declare the node's designer metadata and the named
 * controls, variables and methods it may produce. The iterator below creates Variable objects for
 * four of those variable roles. Each role is emitted only when its own condition holds, so an
 * instance yields zero to four variables, and the grid-summary role also depends on the node's
 * parent grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;

using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Layout;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.FormPatterns;
using Jalnora.SELDAZO.ObjectDesigner.FileGeneration.Html.ControlGeneration;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.Filters;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Converter;
using Jalnora.SELDAZO.WebPanelBuilderGen.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Attributes;

using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelGen;

using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Designer metadata: icon definitions plus ControlDef, VariableDef and MethodDef entries whose
	// name patterns carry the node's internal name as a placeholder, for example
	// SDTVar_{InternalName} for the variable control. The VariableDef names, such as GridKeySDT,
	// are the role strings the variable generator below passes to FormVariable.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, 
		InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]

	[ControlDef("Label", ControlType_Enum.ASPxLabel, ControlVisibilityType_Enum.DataSheet, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.ASPxLabel, ControlVisibilityType_Enum.DataSheet, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.ASPxLabel, ControlVisibilityType_Enum.DataSheet, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.ASPxLabel, ControlVisibilityType_Enum.DataSheet, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.ASPxLabel, ControlVisibilityType_Enum.DataSheet, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("Variable", ControlType_Enum.ASPxLabel, ControlVisibilityType_Enum.DataSheet, "SDTVar_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.ASPxLabel, ControlVisibilityType_Enum.DataSheet, "Table_Container_{InternalName}", true)]
	//Dynamic Combo
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Default, "{InternalName}_SourceDPItem", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Default, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Default, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Default, "{InternalName}_DynamicComboValue", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden,"'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "&{InternalName}.CreateItem", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.ASPxLabel, ControlVisibilityType_Enum.DataSheet, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Default, "GridKey_{InternalName}", true)]
	//Iterator Variables
	[VariableDef("Iterator", VariableVisibilityType_Enum.Default, "{InternalName}_Iterator", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Default, "{InternalName}_MatchCount", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.ASPxLabel, ControlVisibilityType_Enum.DataSheet, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.ASPxLabel, ControlVisibilityType_Enum.DataSheet, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Default, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Default, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Default, "SelectionSummary_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, INodeIsVisibleProperty,
		INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator,
		IVariablesDefinitionGenerator, IStandardGridDataColumn
	{
		// Explicit interface implementation, so it is reachable only through an
		// IVariablesGenerator reference. As an iterator it runs lazily and re-evaluates every
		// condition each time it is enumerated. Example: with Visible and NeedsIsVisibleVariable()
		// true, SelectedKey false, GenerateRowSelectionVariable true and no parent grid, it yields
		// IsVisibleSDTVariable then RowSelectionVariable.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariablesForControls(VariablesPart varPart)
		{
			// Both must be true; a node that is not visible gets no visibility flag variable
			// whatever NeedsIsVisibleVariable returns.
			if (Visible && NeedsIsVisibleVariable())
			{
				// The visibility flag is a plain boolean, unlike the other three roles, which are
				// typed through DefineVariableBasedOnSDTITem.
				yield return new FormVariable(new Variable(varPart) { Type = eDBType.BOOLEAN }, "IsVisibleSDTVariable");
			}
			// The grid key variable requires both SelectedKey and NeedShowGridKey.
			if (SelectedKey && NeedShowGridKey)
			{
				Variable variableGridKey = new Variable(varPart);
				// Each new Variable is created on the same varPart and shaped by
				// DefineVariableBasedOnSDTITem before being wrapped, so the key, row selection and
				// summary variables are all defined the same way.
				DefineVariableBasedOnSDTITem(variableGridKey);
				yield return new FormVariable(variableGridKey, "GridKeySDT");
			}
			if (GenerateRowSelectionVariable)
			{
				Variable variableRowSelectionControl = new Variable(varPart);
				DefineVariableBasedOnSDTITem(variableRowSelectionControl);
				yield return new FormVariable(variableRowSelectionControl, "RowSelectionVariable");
			}
			// GetParent can yield null when no BaseGridNode encloses this node; the null test
			// below keeps ContainsGridItemInSummary from being called on it, and outside a grid no
			// summary variable is produced.
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			if (gridNode != null && gridNode.ContainsGridItemInSummary(this))
			{
				Variable variableSelectionSummaryText = new Variable(varPart);
				DefineVariableBasedOnSDTITem(variableSelectionSummaryText);
				yield return new FormVariable(variableSelectionSummaryText, "SelectionSummaryVariable");
			}
		}
	}
}
