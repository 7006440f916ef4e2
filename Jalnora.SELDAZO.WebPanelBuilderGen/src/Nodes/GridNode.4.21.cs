/*
 * Generates source text for one grid in a web panel, with each public method returning a block of
 * statements, or null when its feature is switched off for this grid. The class attributes declare
 * the variables, controls, subroutines and events that the generated code refers to, each named
 * with the grid's {InternalName}. ApplyGridConfiguration ties the pieces together: it can call the
 * LoadAvailableColumns routine, then loads the saved configuration, then applies frozen titles,
 * column order and column visibility. The generated statements use the configuration and column
 * variables of the enclosing WebFormNode, which is found with GetParentRecursive.
 */
using System.Collections.Generic;
using System.Text;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Collections;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every declared name contains {InternalName}, so two grids on the same panel get separate
	// variables, controls and event names.
	[NodeDefinition("Grid",false, "LanviRa.Resources.Icons, Grid", typeof(Icons),
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "InternalName",
		ManagesChildrenSet = true)]

	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private,
		"GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private,
		"SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private,
		"GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private,
		"GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Private,
		"GridMetadata_{InternalName}", true)]

	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Other,
		ControlVisibilityType_Enum.Private,
		"FreezeColumnTitlesContainer_{InternalName}", false)]

	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private,
		"GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private,
		"GridOrder_{InternalName}", true)]
	
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private,
		"ExcelErr_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private,
		"FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private,
		"SelectedOrderBy_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private,
		"ExcelFileName_{InternalName}", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Export_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Other,
		ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}", false)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_SelectColumns({InternalName})'", true)]

	[ControlDef("ExtendedGridUC", ControlType_Enum.Other,
		ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}",
		false)]

	[ControlDef("OrderByUC", ControlType_Enum.Other,
		ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}",
		false)]

	[ControlDef("ExportControl", ControlType_Enum.Other,
		ControlVisibilityType_Enum.Private, "Export_{InternalName}",
		false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Other,
		ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}",
		false)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event,
		MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Other,
		ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}",
		false)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event,
		MethodVisibilityType_Enum.Internal, "'ExportToCsv_{InternalName}'", true)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Other,
		ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}",
		false)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event,
		MethodVisibilityType_Enum.Internal, "'ImportFromCsv_{InternalName}'", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		#region Public Methods

		// Builds the column list that the loaded configuration is matched against. It emits one
		// GridColumn per attribute, then per text variable, then per SDT variable, in the order
		// the out sequences give them, and finally stores the list in
		// GridConfiguration.GridColumns.
		[BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
		public string GenerateLoadAvailableColumns()
		{
			// Because && short-circuits, ShouldGenerateRuntimeColumnSelection is not called when
			// runtime column selection is off, and its out sequences are read only when both
			// checks pass.
			if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> attributes, out IEnumerable<VariableNode> textVariables, out IEnumerable<SDTVariableNode> sdtVariables))
			{
				WebFormNode webForm = GetParentRecursive<WebFormNode>();

				StringBuilder sb = new StringBuilder();
				// A new collection is created first so that each run starts from an empty list and
				// does not add to columns from an earlier call.
				sb.Append("&" + webForm.GridColumns + " = new()");

				foreach (AttributeNode attribute in attributes)
				{
					sb.Append("&" + webForm.GridColumn + " = new()");
					// The three loops mark the kind of column in AttributeName: the bare name for
					// an attribute, an "&" prefix for a variable and an "SDT:" prefix for an SDT
					// variable. For example, a variable named Total gives "&Total".
					sb.Append("&" + webForm.GridColumn + ".AttributeName = !\"" + attribute.Name + "\"");
					// Titles go through GxStringUtil.Quote, while names are placed between literal
					// quotes without that helper.
					sb.Append("&" + webForm.GridColumn + ".ColumnTitle = " + GxStringUtil.Quote(attribute.Description));
					sb.AppendFormat("&" + "{0}.ShowAttribute = {1}", webForm.GridColumn, attribute.GetBooleanLiteral());
					sb.Append("&" + webForm.GridColumns + ".Add(&" + webForm.GridColumn + ")");
				}

				foreach(VariableNode var in textVariables)
				{
					sb.Append("&" + webForm.GridColumn + " = new()");
					sb.Append("&" + webForm.GridColumn + ".AttributeName = !\"&" + var.Name + "\"");
					sb.Append("&" + webForm.GridColumn + ".ColumnTitle = " + GxStringUtil.Quote(var.Title));
					// AppendFormat fills {1} with ShowVariableValue as its formatted text, whereas
					// the attribute loop uses GetBooleanLiteral().
					sb.AppendFormat("&" + "{0}.ShowAttribute = {1}", webForm.GridColumn, var.ShowVariableValue);
					sb.Append("&" + webForm.GridColumns + ".Add(&" + webForm.GridColumn + ")");
				}

				foreach (SDTVariableNode var in sdtVariables)
				{
					sb.Append("&"+webForm.GridColumn + " = new()");
					sb.Append("&" + webForm.GridColumn + ".AttributeName = !\"SDT:" + var.Name + "\"");
					sb.Append("&" + webForm.GridColumn + ".ColumnTitle = " + GxStringUtil.Quote(var.Title));
					sb.AppendFormat("&" + "{0}.ShowAttribute = {1}", webForm.GridColumn, var.ShowSDTValue);
					sb.Append("&" + webForm.GridColumns + ".Add(&" + webForm.GridColumn + ")");
				}

				// This assignment must come before the load call that ApplyGridConfiguration
				// emits, because the configuration variable carries the list into that call.
				sb.Append("&" + webForm.GridConfiguration + ".GridColumns = &" + webForm.GridColumns);
				return sb.ToString();
			}

			return null;
		}

		// Copies the frozen-titles setting from the loaded configuration into this grid's
		// FreezeColumnTitles variable. AppendMessageWarnings then adds its own statements for that
		// variable and ClassCollection.
		[BaseDesignerNodeMethodImplementer("ApplyFreezeColumnTitles")]
		public string ApplyFreezeColumnTitles()
		{
			if (!ShouldGenerateFreezeColumnTitles())
			{
				return null;
			}

			WebFormNode webForm = GetParentRecursive<WebFormNode>();

			StringBuilder sb = new StringBuilder();
			sb.Append("&" + this.FreezeColumnTitles + " = &" + webForm.GridConfiguration + ".FreezeColumnTitles");
			this.AppendMessageWarnings(sb, this.FreezeColumnTitles, this.ClassCollection);
			return sb.ToString();
		}

		// Emits the steps in a fixed order. LoadAvailableColumns runs before
		// K2BLoadGridConfiguration, because the load needs the column list in the configuration
		// variable. Every statement that reads from the configuration comes after the load.
		[BaseDesignerNodeMethodImplementer("ApplyGridConfiguration")]
		public string ApplyGridConfiguration()
		{
			if (!ShouldGenerateGridConfiguration())
			{
				return null;
			}

			WebFormNode webForm = GetParentRecursive<WebFormNode>();

			StringBuilder sb = new StringBuilder();
			// Uses ShouldGenerateAllowRuntimeColumnSelection, which is a separate check from the
			// pair of checks that guards GenerateLoadAvailableColumns.
			if (ShouldGenerateAllowRuntimeColumnSelection()) 
			{
				sb.Append("Do "+ this.GetFullMethodName("LoadAvailableColumns"));
			}
			// Passes &Pgmname, this node's PropertyDefinitionName as a string literal, and the
			// configuration variable.
			sb.Append("K2BLoadGridConfiguration.Call(&Pgmname,!\"" + this.PropertyDefinitionName + "\",&" + 
				webForm.GridConfiguration + ")");
			if (ShouldGenerateFreezeColumnTitles())
			{
				sb.Append("Do " + this.GetFullMethodName("ApplyFreezeColumnTitles"));
			}
			// The column order is copied only when the effective value is exactly
			// RuntimeColumnReorderValue.Yes. Any other value leaves SelectedColumnOrder untouched.
			if (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.Yes)
			{
				sb.Append("&" + this.SelectedColumnOrder + " = &" + webForm.GridConfiguration + ".GridColumnsOrder");
			}
			// HideShowColumns is called last, so it works on a configuration that has already been
			// loaded. It uses the same guard as the LoadAvailableColumns call at the top.
			if (ShouldGenerateAllowRuntimeColumnSelection()) 
			{
				sb.Append("Do " + this.GetFullMethodName("HideShowColumns"));
			}
			return sb.ToString();
		}
		#endregion
	}
}
