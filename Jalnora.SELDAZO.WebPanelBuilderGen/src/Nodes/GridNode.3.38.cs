/*
 * Generates program source for a grid whose columns the end user can show or hide at run time.
 * GenerateLoadAvailableColumns emits code that fills a collection with one descriptor per hideable
 * column. GenerateHideShowColumnsMethod emits a routine that runs that code, loads and saves the
 * column profile, and hides the columns the user turned off. Both read the same three column
 * groups from GetHideableColumns and build the same key formats, so the two outputs only work
 * together if those formats stay in step.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Util;
using Jalnora.SELDAZO.Common;
using Artech.Common.Asserts;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.Strings;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Nodes.ProgramNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Artech.Common.Helpers.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.Common.Nodes.ProgramNodes.Interfaces;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The name templates embed {InternalName}, so each grid on a form gets its own controls,
	// variables and events.
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.BeforeEvents, "GridFiltersUC_{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.BeforeEvents, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.BeforeEvents, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.BeforeEvents, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.BeforeEvents, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.BeforeEvents, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.BeforeEvents, "GridColumn_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.BeforeEvents, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.AfterEvents, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.BeforeEvents, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.BeforeEvents, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.BeforeEvents, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.BeforeEvents, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.BeforeEvents, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.BeforeEvents, "OrderByUC_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.BeforeEvents, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.BeforeEvents, "GridOrder_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.BeforeEvents, "Export_{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.BeforeEvents, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.BeforeEvents, "GridOrders_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.BeforeEvents, "{InternalName}.OnLineActivate", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// Returns null when runtime column selection is off. Otherwise the emitted code resets the
		// columns collection and then, for each hideable column, creates a descriptor, sets its
		// key, title and current visibility, and adds it to the collection. Keys are the plain
		// attribute key, "&" plus the variable key, or "SDT:" plus the SDT variable key.
		// GenerateHideShowColumnsMethod matches its Case labels against exactly these strings.
		[BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GenerateLoadAvailableColumns()
		{
			if (AllowRuntimeColumnSelection)
			{
				IEnumerable<AttributeNode> attributes;
				IEnumerable<VariableNode> variables;
				IEnumerable<SDTVariableNode> sdtVariables;
				// The three out sequences hold the attribute, plain-variable and SDT-variable
				// columns that may be hidden.
				GetHideableColumns(out attributes, out variables, out sdtVariables);
				StringBuilder strBuilder = new StringBuilder();
				// The variable names used below come from properties of the parent node, which is
				// cast to WebFormNode.
				WebFormNode webFormNode = KBObject.Get(this.Model, this.ParentKey) as WebFormNode;
				// Re-creating the collection means every run of the routine starts from an empty
				// list rather than appending to an earlier one.
				strBuilder.AppendLine("&" + webFormNode.GetProperty("GridColumns") + " = new()");
				foreach(AttributeNode attribute in attributes)
				{
					strBuilder.AppendLine("&" + webFormNode.GetProperty("GridColumn") + " = new()");
					strBuilder.AppendLine("&" + webFormNode.GetProperty("GridColumn") + ".AttributeName = !\"" + attribute.Key + "\"");
					strBuilder.AppendLine("&" + webFormNode.GetProperty("GridColumn") + ".ColumnTitle = !\"" + attribute.LongName + "\"");
					// Visibility is read from the control's current Visible state. A column
					// already hidden on the form therefore starts with ShowAttribute false.
					strBuilder.AppendLine("&" + webFormNode.GetProperty("GridColumn") + ".ShowAttribute = " + Operation.GetXpathSource(attribute) + ".Visible");
					strBuilder.AppendLine("&" + webFormNode.GetProperty("GridColumns") + ".Add(&" + webFormNode.GetProperty("GridColumn") + ")");
				}

				foreach(VariableNode variable in variables)
				{
					strBuilder.AppendLine("&" + webFormNode.GetProperty("GridColumn") + " = new()");
					// The "&" prefix keeps a variable key distinct from an attribute key with the
					// same text.
					strBuilder.AppendLine("&" + webFormNode.GetProperty("GridColumn") + ".AttributeName = !\"&" + variable.Key + "\"");
					strBuilder.AppendLine("&" + webFormNode.GetProperty("GridColumn") + ".ColumnTitle = !\"" + variable.LongName + "\"");
					strBuilder.AppendLine("&" + webFormNode.GetProperty("GridColumn") + ".ShowAttribute = " + Operation.GetXpathSource(variable));
					strBuilder.AppendLine("&" + webFormNode.GetProperty("GridColumns") + ".Add(&" + webFormNode.GetProperty("GridColumn") + ")");
				}

				foreach(SDTVariableNode variable in sdtVariables)
				{
					strBuilder.AppendLine("&" + webFormNode.GetProperty("GridColumn") + " = new()");
					// The title comes from the SDT node, but the visibility source comes from its
					// wrapped Variable.
					strBuilder.AppendLine("&" + webFormNode.GetProperty("GridColumn") + ".AttributeName = !\"SDT:" + variable.Key + "\"");
					strBuilder.AppendLine("&" + webFormNode.GetProperty("GridColumn") + ".ColumnTitle = !\"" + variable.LongName + "\"");
					strBuilder.AppendLine("&" + webFormNode.GetProperty("GridColumn") + ".ShowAttribute = " + Operation.GetXpathSource(variable.Variable));
					strBuilder.AppendLine("&" + webFormNode.GetProperty("GridColumns") + ".Add(&" + webFormNode.GetProperty("GridColumn") + ")");
				}

				return strBuilder.ToString();
			}

			return null;
		}

		// Returns null when selection is off or no column is hideable. The emitted routine runs in
		// this order. First it builds the default list with LoadAvailableColumns. Then
		// SELDAZOLoadGridColumns merges in the saved profile for this program and profile name. It
		// makes every column visible, saves the synced list, and finally hides each column whose
		// ShowAttribute is false.
		[BaseDesignerNodeMethodImplementer("HideShowColumns")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GenerateHideShowColumnsMethod()
		{
			if (AllowRuntimeColumnSelection)
			{
				IEnumerable<AttributeNode> attributes;
				IEnumerable<VariableNode> variables;
				IEnumerable<SDTVariableNode> sdtVariables;
				GetHideableColumns(out attributes, out variables, out sdtVariables);
				// Emitting nothing when all three groups are empty avoids a routine with an empty
				// Do Case.
				if (Jalnora.Common.Collections.Enumerable.IsEmpty<AttributeNode>(attributes)
					&& Jalnora.Common.Collections.Enumerable.IsEmpty<VariableNode>(variables)
					&& Jalnora.Common.Collections.Enumerable.IsEmpty<SDTVariableNode>(sdtVariables))
					return null;
				StringBuilder strBuilder = new StringBuilder();
				WebFormNode webFormNode = KBObject.Get(this.Model, this.ParentKey) as WebFormNode;
				// QualifyMethod supplies the name under which the code from
				// GenerateLoadAvailableColumns is emitted, so the defaults exist before the saved
				// profile is loaded.
				strBuilder.AppendLine("Do " + QualifyMethod("LoadAvailableColumns"));
				strBuilder.AppendLine("SELDAZOLoadGridColumns.Call(&Pgmname,\"" + this.ColumnsSelectionProfileName + "\",&" + webFormNode.GetProperty("GridColumns") + ")");
				strBuilder.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
				// Case branches go into a separate buffer because they must be inserted inside the
				// Do Case block, which is written only after all the show-everything statements.
				StringBuilder columnsOutputCode = new StringBuilder();
				foreach(AttributeNode attribute in attributes)
				{
					// Every column is first made visible so that a column hidden on an earlier run
					// reappears once the user re-enables it. Only the loop at the end hides
					// columns again.
					strBuilder.AppendLine(Operation.GetXpathSource(attribute) + ".Visible = true");
					// In display mode the column's IsVisibleVariable is kept in step with Visible.
					if (this.DisplayMode)
						strBuilder.AppendLine("&" + attribute.GetProperty("IsVisibleVariable") + " = true");
					// The Case label uses the same plain-key format that LoadAvailableColumns
					// writes into AttributeName.
					columnsOutputCode.AppendLine("Case &" + webFormNode.GetProperty("GridColumn") + ".AttributeName =!\"" + attribute.Key + "\"");
					columnsOutputCode.AppendLine(Operation.GetXpathSource(attribute) + ".Visible = False");
					if (this.DisplayMode)
						columnsOutputCode.AppendLine("&" + attribute.GetProperty("IsVisibleVariable") + " = false");
				}

				foreach(VariableNode variable in variables)
				{
					// Variable columns set Visible on the variable itself, not through
					// Operation.GetXpathSource as attributes and SDT variables do.
					strBuilder.AppendLine("&" + variable.Key + ".Visible = true");
					if (this.DisplayMode)
						strBuilder.AppendLine("&" + variable.GetProperty("IsVisibleVariable") + " = true");
					columnsOutputCode.AppendLine("Case &" + webFormNode.GetProperty("GridColumn") + ".AttributeName =!\"&" + variable.Key + "\"");
					columnsOutputCode.AppendLine("&" + variable.Key + ".Visible = False");
					if (this.DisplayMode)
						columnsOutputCode.AppendLine("&" + variable.GetProperty("IsVisibleVariable") + " = false");
				}

				foreach(SDTVariableNode variable in sdtVariables)
				{
					strBuilder.AppendLine(Operation.GetXpathSource(variable.Variable) + ".Visible = true");
					// SDT columns use the IsVisibleSDTVariable property, not IsVisibleVariable.
					if (this.DisplayMode)
						strBuilder.AppendLine("&" + variable.GetProperty("IsVisibleSDTVariable") + " = true");
					columnsOutputCode.AppendLine("Case &" + webFormNode.GetProperty("GridColumn") + ".AttributeName =!\"SDT:" + variable.Key + "\"");
					columnsOutputCode.AppendLine(Operation.GetXpathSource(variable.Variable) + ".Visible = False");
					if (this.DisplayMode)
						columnsOutputCode.AppendLine("&" + variable.GetProperty("IsVisibleSDTVariable") + " = false");
				}

				// Saving right after loading writes the synced list back, so columns added to or
				// removed from the program are reflected in the stored profile.
				strBuilder.AppendLine("SELDAZOSaveGridColumns.Call(&Pgmname,\"" + this.ColumnsSelectionProfileName + "\",&" + webFormNode.GetProperty("GridColumns") + ", false)");
				// For example, a descriptor with AttributeName "&Total" and ShowAttribute False
				// matches the Case emitted for variable Total, so the routine sets &Total.Visible
				// to False.
				strBuilder.AppendLine("For &" + webFormNode.GetProperty("GridColumn") + " in &" + webFormNode.GetProperty("GridColumns"));
				strBuilder.AppendLine("If &" + webFormNode.GetProperty("GridColumn") + ".ShowAttribute = False");
				strBuilder.AppendLine("Do Case");
				strBuilder.AppendLine(columnsOutputCode.ToString());
				strBuilder.AppendLine("EndCase");
				strBuilder.AppendLine("EndIf");
				strBuilder.AppendLine("EndFor");
				return strBuilder.ToString();
			}

			return null;
		}
	}
}
