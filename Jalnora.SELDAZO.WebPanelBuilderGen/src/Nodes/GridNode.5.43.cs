/*
 * Generates procedural source text for a web-panel grid that lets the user choose at runtime which
 * columns are shown. The class-level attributes declare the variables, events, subroutines and
 * user controls that belong to each grid, with every name built from a template containing
 * {InternalName}. GenerateLoadAvailableColumns emits code that fills a GridColumns collection with
 * one entry per hideable attribute, variable and SDT structure. GenerateHideShowColumnsMethod
 * emits code that runs that routine, loads and saves the stored column choices, makes every
 * hideable column visible and then hides each entry marked not shown. Both methods emit nothing
 * unless AllowRuntimeColumnSelection is set, and the two must write identical AttributeName keys
 * for the hiding step to find its columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Data;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.LanviRa.ObjectDesigner.Common;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, MethodDef and ControlDef below pairs a logical name used by the
	// generators, such as GridColumns, with a name template; the {InternalName} placeholder puts
	// the grid's name into each generated name.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.LocalVariable, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.LocalVariable, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.LocalVariable, "GridTotal_{InternalName}", true)]

	[VariableDef("GridColumns", VariableVisibilityType_Enum.LocalVariable, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.LocalVariable, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.LocalVariable, "GridColumn_{InternalName}", true)]

	[MethodDef(@"ExportEvent", MethodType_Enum.Control, MethodVisibilityType_Enum.Protected, @"'Export_{InternalName}'", true)]
	[MethodDef(@"SwitchToGridView", MethodType_Enum.Control, MethodVisibilityType_Enum.Private, @"'ToggleContentView_{InternalName}'", true)]
	[MethodDef(@"SelectColumns", MethodType_Enum.Control, MethodVisibilityType_Enum.Protected, @"'E_SelectColumns({InternalName})'", true)]
	[MethodDef(@"OrderByUCClick", MethodType_Enum.Control, MethodVisibilityType_Enum.Protected, @"OrderByUC_{InternalName}.OrderByChanged", true)]

	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, @"GridFiltersUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, @"GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, @"ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, @"SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, @"OrderByUC_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.LocalVariable, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.LocalVariable, "GridOrder_{InternalName}", true)]


	// Export
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, @"Export_{InternalName}", false)]

	// Called from the grid
	[MethodDef(@"OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	// Action on switching columns on and off
	[MethodDef(@"HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, @"'E_HideShowColumns({InternalName})'", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.LocalVariable, "GridOrders_{InternalName}", true)]

    [MethodDef(@"OnLineActivateEvent", MethodType_Enum.Control, MethodVisibilityType_Enum.Protected, @"{InternalName}.OnLineActivate", true)]

	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
        
        // Returns null when runtime column selection is off. Otherwise it always emits the
        // GridColumns reset, even if there are no hideable columns, followed by five lines per
        // column: create, AttributeName, ColumnTitle, ShowAttribute and Add. For an attribute
        // CustomerName the key line ends in AttributeName = !"CustomerName".
        [BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
        public string GenerateLoadAvailableColumns()
        {
            StringBuilder Code = new StringBuilder();

            if (AllowRuntimeColumnSelection)
            {
                IEnumerable<AttributeNode> HideableAttributes;
                IEnumerable<VariableNode> HideableVariableAttributes;
                IEnumerable<SDTVariableNode> HideableStructures;
                GetHideableColumns(out HideableAttributes, out HideableVariableAttributes, out HideableStructures);
                // The parent must be a WebFormNode, because its GetFullyQualifiedVariableName
                // turns the logical names GridColumns and GridColumn into the generated variable
                // names.
                var WebFormParent = this.Parent as WebFormNode;

                // Recreating the collection here means each run of the generated routine starts
                // from an empty list, so entries never pile up across calls.
                Code.AppendLine("&" + WebFormParent.GetFullyQualifiedVariableName("GridColumns") + " = new()");

                foreach (var HideableAttribute in HideableAttributes)
                {
                    Code.AppendLine("&" + WebFormParent.GetFullyQualifiedVariableName("GridColumn") + " = new()");
                    Code.AppendLine("&" + WebFormParent.GetFullyQualifiedVariableName("GridColumn") + ".AttributeName = !\"" + HideableAttribute.GetComputedAttributeName() + "\"");
                    Code.AppendLine("&" + WebFormParent.GetFullyQualifiedVariableName("GridColumn") + ".ColumnTitle = !\"" + HideableAttribute.GetComputedDescription() + "\"");
                    // The value comes from the node's default visibility and is placed straight
                    // into the generated assignment.
                    Code.AppendLine($"&{WebFormParent.GetFullyQualifiedVariableName("GridColumn")}.ShowAttribute = {HideableAttribute.IsHideableAttributeShown()}");
                    Code.AppendLine("&" + WebFormParent.GetFullyQualifiedVariableName("GridColumns") + ".Add(&" + WebFormParent.GetFullyQualifiedVariableName("GridColumn") + ")");
                }

                foreach (var HideableVariable in HideableVariableAttributes)
                {
                    Code.AppendLine($"&{WebFormParent.GetFullyQualifiedVariableName("GridColumn")} = new()");

                    Code.AppendLine($"&{WebFormParent.GetFullyQualifiedVariableName("GridColumn")}.AttributeName = !\"&{HideableVariable.GetComputedVariableName()}\"");

                    Code.AppendLine($"&{WebFormParent.GetFullyQualifiedVariableName("GridColumn")}.ColumnTitle = !\"{HideableVariable.GetComputedDescription()}\"");

                    Code.AppendLine($"&{WebFormParent.GetFullyQualifiedVariableName("GridColumn")}.ShowAttribute = {HideableVariable.IsHideableVariableShown()}");

                    Code.AppendLine($"&{WebFormParent.GetFullyQualifiedVariableName("GridColumns")}.Add(&{WebFormParent.GetFullyQualifiedVariableName("GridColumn")})");
                }

                foreach(var HideableStructure in HideableStructures)
                {
                    Code.AppendLine($"&{WebFormParent.GetFullyQualifiedVariableName("GridColumn")} = new()");

                    Code.AppendLine($"&{WebFormParent.GetFullyQualifiedVariableName("GridColumn")}.AttributeName = !\"SDT:{HideableStructure.GetComputedVariableName()}\"");

                    Code.AppendLine($"&{WebFormParent.GetFullyQualifiedVariableName("GridColumn")}.ColumnTitle = !\"{HideableStructure.GetComputedDescription()}\"");

                    Code.AppendLine($"&{WebFormParent.GetFullyQualifiedVariableName("GridColumn")}.ShowAttribute = {HideableStructure.IsHideableStructureShown()}");

                    Code.AppendLine($"&{WebFormParent.GetFullyQualifiedVariableName("GridColumns")}.Add(&{WebFormParent.GetFullyQualifiedVariableName("GridColumn")})");
                }
                return Code.ToString();
            }
            else
                return null;
        }

        // Returns null when runtime column selection is off or when all three hideable lists are
        // empty, so no subroutine body is generated for a grid that has no columns to toggle.
        [BaseDesignerNodeMethodImplementer("HideShowColumns")]
		public string GenerateHideShowColumnsMethod()
		{
			StringBuilder Code;
			StringBuilder SelectColumnsCode = null;
            if (!AllowRuntimeColumnSelection)
                return null;
			Code = new StringBuilder();
            WebFormNode WebFormParent;
			IEnumerable<AttributeNode> HideableAttributes;
			IEnumerable<VariableNode> HideableVariableAttributes;
			IEnumerable<SDTVariableNode> HideableStructures;
			GetHideableColumns(out HideableAttributes, out HideableVariableAttributes, out HideableStructures);
            if (HideableAttributes.IsEmpty() && HideableVariableAttributes.IsEmpty() && HideableStructures.IsEmpty())
                return null;

            WebFormParent = this.Parent as WebFormNode;
            // Order matters: the default column list is built first, then SELDAZOLoadGridColumns
            // overlays the saved choices onto it, then the result is saved and applied.
            Code.AppendLine("Do " + this.GetCallingName("LoadAvailableColumns"));
            Code.AppendLine($"SELDAZOLoadGridColumns.Call(&Pgmname,\"{this.EGLFunctionGroupName()}\",&{WebFormParent.GetFullyQualifiedVariableName("GridColumns")})");
            // This line is part of the generated output, not a comment in this generator.
            Code.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
			// The Case branches are gathered apart from Code because they must sit inside the
			// For/Do Case block emitted after all three loops, while the Visible = true lines go
			// into Code at once.
			SelectColumnsCode = new StringBuilder();

			// Check the status (visible or not) of each attribute
			foreach (AttributeNode CurrentAttribute in HideableAttributes)
			{
				// Each hideable column is reset to visible first, so a column the user turned back
				// on reappears; the loop emitted later hides only entries whose ShowAttribute is
				// False.
				Code.AppendLine(CurrentAttribute.Attribute.GetAttributeControlName(this.Instance.Model) + ".Visible = true");
				if (AllowRuntimeColumnSelection)
					Code.AppendLine("&" + CurrentAttribute.GetFullyQualifiedVariableName("IsVisibleVariable") + " = true");
				// Example: for attribute CustomerName this emits a Case testing AttributeName
				// =!"CustomerName", matching the key written by GenerateLoadAvailableColumns.
				SelectColumnsCode.AppendLine("Case &" + WebFormParent.GetFullyQualifiedVariableName("GridColumn") + ".AttributeName =!\"" + CurrentAttribute.GetComputedAttributeName() + "\"");
				SelectColumnsCode.AppendLine(CurrentAttribute.Attribute.GetAttributeControlName(this.Instance.Model) + ".Visible = False");
				if (AllowRuntimeColumnSelection)
					SelectColumnsCode.AppendLine("&" + CurrentAttribute.GetFullyQualifiedVariableName("IsVisibleVariable") + " = false");
			}

			// Check the status (visible or not) of each variable attribute
			foreach (VariableNode CurrentVariable in HideableVariableAttributes)
			{
				Code.AppendLine("&" + CurrentVariable.GetFullyQualifiedVariableName() + ".Visible = true");
				if (AllowRuntimeColumnSelection)
					Code.AppendLine("&" + CurrentVariable.GetFullyQualifiedVariableName("IsVisibleVariable") + " = true");

				SelectColumnsCode.AppendLine("Case &" + WebFormParent.GetFullyQualifiedVariableName("GridColumn") + ".AttributeName =!\"&" + CurrentVariable.GetComputedVariableName() + "\"");

				SelectColumnsCode.AppendLine("&" + CurrentVariable.GetFullyQualifiedVariableName() + ".Visible = False");
				if (AllowRuntimeColumnSelection)
					SelectColumnsCode.AppendLine("&" + CurrentVariable.GetFullyQualifiedVariableName("IsVisibleVariable") + " = false");
			}

			// Check the status (visible or not) of each column structure
			foreach (SDTVariableNode CurrentSDTVariable in HideableStructures)
			{
				// Structure columns are addressed through their "Variable" control name and keep
				// their state in IsVisibleSDTVariable rather than IsVisibleVariable.
				Code.AppendLine(CurrentSDTVariable.GetControlName("Variable") + ".Visible = true");
				if (AllowRuntimeColumnSelection)
					Code.AppendLine("&" + CurrentSDTVariable.GetFullyQualifiedVariableName("IsVisibleSDTVariable") + " = true");

				SelectColumnsCode.AppendLine("Case &" + WebFormParent.GetFullyQualifiedVariableName("GridColumn") + ".AttributeName =!\"SDT:" + CurrentSDTVariable.GetComputedVariableName() + "\"");

				SelectColumnsCode.AppendLine(CurrentSDTVariable.GetControlName("Variable") + ".Visible = False");
				if (AllowRuntimeColumnSelection)
					SelectColumnsCode.AppendLine("&" + CurrentSDTVariable.GetFullyQualifiedVariableName("IsVisibleSDTVariable") + " = false");
			}

			// Saving comes after the load and before the hide loop, so the stored list reflects
			// the synced collection, including columns the program now has.
			Code.AppendLine($"SELDAZOSaveGridColumns.Call(&Pgmname,\"{this.EGLFunctionGroupName()}\",&{WebFormParent.GetFullyQualifiedVariableName("GridColumns")}, false)");
			// Only entries with ShowAttribute False reach the Do Case. An entry whose
			// AttributeName matches no branch sets no Visible = False, so that column stays
			// visible.
			Code.AppendLine("For &" + WebFormParent.GetFullyQualifiedVariableName("GridColumn") + " in &" + WebFormParent.GetFullyQualifiedVariableName("GridColumns"));
			Code.AppendLine("If &" + WebFormParent.GetFullyQualifiedVariableName("GridColumn") + ".ShowAttribute = False");
			Code.AppendLine("Do Case");
			Code.AppendLine(SelectColumnsCode.ToString());
			Code.AppendLine(@"EndCase");
			Code.AppendLine("EndIf");
			Code.AppendLine("EndFor");

			// The result is one subroutine body: the load call, the visibility resets, the save
			// and the conditional hide loop, in that order.
			return Code.ToString();
		}
	}
}
