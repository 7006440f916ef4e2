/*
 * Declares, through attributes, the icons, generated variables, methods and HTML controls of an
 * SDT variable node, with names built from patterns containing {InternalName}. ExtendedVars turns
 * one base Variable into the extra form variables that the node's settings call for. It checks
 * four independent conditions in a fixed order and yields one FormVariable for each condition that
 * holds, so the result has zero to four items. Each yielded FormVariable carries a key that
 * matches the first argument of a VariableDefAttribute declared on the class.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Design;
using Artech.Common.Framework.Properties;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Design;
using Jalnora.SELDAZO.Common.DesignTimeRendering;
using Jalnora.SELDAZO.Common.wwUtils;
using Jalnora.SELDAZO.ObjectDesigner.Constants;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Of the VariableDefAttribute keys declared below, four are produced by ExtendedVars:
	// IsVisibleSDTVariable, GridKeySDT, RowSelectionVariable and SelectionSummaryVariable.
	[IconDef("SDT")]
	// Same Row Required SDT
	[IconDef("SDTItemSameRowRequired")]
	// Invisible
	[IconDef("InvisibleSDTItem")]
	// Required
	[IconDef("SDTItemRequired")]
	// Same Row SDT
	[IconDef("SDTItemSameRow")]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("SDTVariable", false, "SDT",
		InternalNameVisible = true, InternalNameDescription = "Control Name", CaptionProperties = "Field", ImageProperties = "ElementRelativePosition:Visible:Required",
		ShowInternalNamePropertyAfter = "Field")]
	[VariableDefAttribute("SelectionSummaryVariable", varName: "SelectionSummary_{InternalName}")]
	[VariableDefAttribute("RowSelectionVariable", varName: "S_{InternalName}")]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Function, MethodVisibilityType_Enum.External, "&{InternalName}.CreateItem", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Procedure, MethodVisibilityType_Enum.External, "'{InternalName}_SetValues'", true)]
	[VariableDefAttribute("SELDAZODynamicComboValues", varName: "{InternalName}_DynamicComboValues")]
	[VariableDefAttribute("SELDAZODynamicComboSourceDPItem", varName: "{InternalName}_SourceDPItem")]
	[VariableDefAttribute("SELDAZODynamicComboValue", varName: "{InternalName}_DynamicComboValue")]
	[VariableDefAttribute("SELDAZODynamicComboCategoryValue", varName:"{InternalName}_DynamicComboCategoryValue")]
	[VariableDefAttribute("MatchCount", varName: "{InternalName}_MatchCount")]
	[VariableDefAttribute("GridKeySDT", varName: "GridKey_{InternalName}")]
	[VariableDefAttribute("IsVisibleSDTVariable", varName: "IsVisibleSDTVar_{InternalName}")]
	[VariableDefAttribute("Iterator", varName: "{InternalName}_Iterator")]
	[ControlDef("Variable", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Published, "{InternalName}", isMain: true, alternateNames: "SDTVar_{InternalName}")]
	[ControlDef("Label", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Published, "TextBlock_var_{InternalName}", isMain: true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Published, "TextBlock_var_Required_{InternalName}", isMain: true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Published, "RunTimeSelector_TextBlock_{InternalName}", isMain: true)]
	[ControlDef("LeftText", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Published, "{InternalName}_var_LeftText", isMain: true)]
	[ControlDef("RightText", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Published, "{InternalName}_var_RightText", isMain: true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Published, "{InternalName}_var_ContextHelpImage", isMain: true)]
	[ControlDef("TableContainer", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Published, "Table_Container_{InternalName}", isMain: true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Published, "{InternalName}_GridSettingsContainer", isMain: true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Published, "{InternalName}_ColumnsFilterSection", isMain: true)]

	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,
		IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn,
		IMethodsGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// Because this is an iterator, no condition is checked until the caller enumerates the
		// result. The conditions are checked again on every enumeration, so property changes
		// between enumerations change the output. Each yielded variable is a new Variable
		// constructed from varPart rather than varPart itself.
		public IEnumerable<FormVariable> ExtendedVars(Variable varPart)

		{
			// Both Visible and NeedsIsVisibleVariable must be true. The resulting variable is
			// forced to Boolean whatever type varPart has.
			if (Visible && NeedsIsVisibleVariable())
			{
				Variable varPart2 = new Variable(varPart)
				{
					Type = eDBType.Boolean
				};
				// Its key matches the VariableDefAttribute whose name pattern is
				// "IsVisibleSDTVar_{InternalName}".
				yield return new FormVariable(varPart2, "IsVisibleSDTVariable");

			}
			// Both SelectedKey and NeedShowGridKey must be true.
			if (SelectedKey && NeedShowGridKey)
			{
				Variable varPart1 = new Variable(varPart);
				// The key variable and the two variables below take their definition from the SDT
				// item instead of keeping the Boolean override used above.
				DefineVariableBasedOnSDTITem(varPart1);
				yield return new FormVariable(varPart1, "GridKeySDT");
			}
			// For example, if Visible, NeedsIsVisibleVariable, SelectedKey and NeedShowGridKey are
			// true but the last two conditions fail, the result is a Boolean variable keyed
			// "IsVisibleSDTVariable" followed by one keyed "GridKeySDT".
			if (GenerateRowSelectionVariable)
			{
				Variable varPart4 = new Variable(varPart);
				DefineVariableBasedOnSDTITem(varPart4);
				yield return new FormVariable(varPart4, "RowSelectionVariable");
			}
			// A null grid skips the summary variable.
			var grid = GetParent<BaseGridNode>();
			// The summary variable is yielded only when the enclosing grid reports this node among
			// its summary items.
			if (grid != null && grid.ContainsGridItemInSummary(this))
			{
				Variable varPart3 = new Variable(varPart);
				DefineVariableBasedOnSDTITem(varPart3);
				// Its key matches the pattern "SelectionSummary_{InternalName}" and, being last,
				// always comes after any other yielded variables.
				yield return new FormVariable(varPart3, "SelectionSummaryVariable");
			}
		}
	}

}
