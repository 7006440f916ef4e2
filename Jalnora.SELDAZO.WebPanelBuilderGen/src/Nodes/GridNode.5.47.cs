/*
 * Generates source text for a grid's runtime column selection and line activation features. Each
 * column generator first checks the node's flags, then gets the grid's hideable attributes,
 * variables and SDT variables from GetHideableColumns and emits code lines from them.
 * LoadAvailableColumns fills the web form's GridColumns collection. HideShowColumns runs that
 * routine, loads and saves the stored column list, and hides the columns marked not shown. Both
 * build one GridColumn item per column and use the same key text for each column, so the two must
 * stay in step. A null result means the feature is off, or that there is no column to act on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Text;

using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The MethodDef names HideShowColumns, SelectColumns and OnLineActivateSubroutine match the
	// BaseDesignerNodeMethodImplementer names on the generators below. Every name template here
	// carries the {InternalName} placeholder.
	[ControlDef("ExportControl", ControlType_Enum.StatusBarPanel, ControlVisibilityType_Enum.HideRuntime, "Export_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.StatusBarPanel, ControlVisibilityType_Enum.HideRuntime, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.StatusBarPanel, ControlVisibilityType_Enum.HideRuntime, "OrderByUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.StatusBarPanel, ControlVisibilityType_Enum.HideRuntime, "SELDAZOSelectColumns{InternalName}", false)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Default, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Default, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Default, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Default, "GridOrders_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Default, "GridTotal_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Default, "GridTotals_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Default, "SelectedOrderBy_{InternalName}", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.UserControl, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.UserControl, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.HideRuntime, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.UserControl, MethodVisibilityType_Enum.Public, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("SelectColumns", MethodType_Enum.UserControl, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.UserControl, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		#region Generator

		// Builds code that fills the web form's GridColumns collection with one GridColumn item
		// per hideable column. It is emitted even when all three column sequences are empty, in
		// which case only the line that creates the collection is produced.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
		public string GenerateLoadAvailableColumns()
		{
			// With runtime column selection off, null is returned and no code is built.
			if (AllowRuntimeColumnSelection)
			{
				IEnumerable<AttributeNode> availableColumns;
				IEnumerable<VariableNode> visibleVariables;
				IEnumerable<SDTVariableNode> visibleSDTVariables;
				// The three out sequences are separate because each kind of column gets its own
				// key prefix and its own way of naming its control.
				GetHideableColumns(out availableColumns, out visibleVariables, out visibleSDTVariables);

				StringBuilder code = new StringBuilder();
				// The owner must be a WebFormNode: otherwise the cast yields null and the
				// GetVariable call below throws.
				WebFormNode webform = Instance.Owner as WebFormNode;
				code.AppendLine($"&{webform.GetVariable("GridColumns")} = new()");

				// An attribute's key is its bare DataName. Visible is interpolated from a bool, so
				// it is written as True or False.
				foreach (AttributeNode att in availableColumns)
				{
					code.AppendLine($"&{webform.GetVariable("GridColumn")} = new()");
					code.AppendLine($"&{webform.GetVariable("GridColumn")}.AttributeName = !\"{att.DataName}\"");
					code.AppendLine($"&{webform.GetVariable("GridColumn")}.ColumnTitle = !\"{att.DisplayName}\"");
					code.AppendLine($"&{webform.GetVariable("GridColumn")}.ShowAttribute = {att.Visible}");
					code.AppendLine($"&{webform.GetVariable("GridColumns")}.Add(&{webform.GetVariable("GridColumn")})");
				}

				// A variable's key is its DataName with a leading ampersand, so a variable with
				// DataName Qty is stored as &Qty.
				foreach (VariableNode var in visibleVariables)
				{
					code.AppendLine($"&{webform.GetVariable("GridColumn")} = new()");
					code.AppendLine($"&{webform.GetVariable("GridColumn")}.AttributeName = !\"&{var.DataName}\"");
					code.AppendLine($"&{webform.GetVariable("GridColumn")}.ColumnTitle = !\"{var.DisplayName}\"");
					code.AppendLine($"&{webform.GetVariable("GridColumn")}.ShowAttribute = {var.Visible}");
					code.AppendLine($"&{webform.GetVariable("GridColumns")}.Add(&{webform.GetVariable("GridColumn")})");
				}

				// An SDT variable's key has the prefix SDT:, so it cannot clash with an attribute
				// key that has the same DataName.
				foreach (SDTVariableNode var in visibleSDTVariables)
				{
					code.AppendLine($"&{webform.GetVariable("GridColumn")} = new()");
					code.AppendLine($"&{webform.GetVariable("GridColumn")}.AttributeName = !\"SDT:{var.DataName}\"");
					code.AppendLine($"&{webform.GetVariable("GridColumn")}.ColumnTitle = !\"{var.DisplayName}\"");
					code.AppendLine($"&{webform.GetVariable("GridColumn")}.ShowAttribute = {var.Visible}");
					code.AppendLine($"&{webform.GetVariable("GridColumns")}.Add(&{webform.GetVariable("GridColumn")})");
				}

				return code.ToString();
			}

			return null;
		}

		// Builds the body of the HideShowColumns subroutine. That code makes every hideable column
		// visible, then hides those whose stored ShowAttribute is False.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("HideShowColumns")]
		public string GenerateHideShowColumnsMethod()
		{
			if (AllowRuntimeColumnSelection)
			{
				IEnumerable<AttributeNode> availableColumns;
				IEnumerable<VariableNode> visibleVariables;
				IEnumerable<SDTVariableNode> visibleSDTVariables;
				GetHideableColumns(out availableColumns, out visibleVariables, out visibleSDTVariables);

				StringBuilder code = new StringBuilder();

				// If all three sequences are empty, null is returned even though the flag is set.
				if (!availableColumns.IsEmpty() || !visibleVariables.IsEmpty() || !visibleSDTVariables.IsEmpty())
				{
					WebFormNode webform = Instance.Owner as WebFormNode;
					// The Do line runs whatever Get returns for LoadAvailableColumns, which is the
					// routine whose body the generator above builds.
					code.AppendLine("Do " + Get("LoadAvailableColumns"));
					// The full IID path of this node is the key for the load here, the save below
					// and the popup in GenerateSelectColumnsMethod, so all three calls use the
					// same stored column list.
					code.AppendLine($"SELDAZOLoadGridColumns.Call(&Pgmname,\"{GetFullIIDPath(this)}\",&{webform.GetVariable("GridColumns")})");
					code.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");

					// The Case branches are gathered apart from the main code and put into one Do
					// Case block inside the loop at the end.
					StringBuilder hide = new StringBuilder();

					foreach (AttributeNode att in availableColumns)
					{
						// Every column is made visible first, so a column hidden by an earlier
						// call shows again when its ShowAttribute turns True.
						code.AppendLine($"{att.Attribute.GetControlName(Instance.Model)}.Visible = true");
						// With WebSecurity on, the column's IsVisibleVariable is set along with
						// the control, and the Case branch below sets it back to false.
						if (WebSecurity)
						{
							code.AppendLine($"&{att.GetVariable("IsVisibleVariable")} = true");
						}
						// This key must match the one written in GenerateLoadAvailableColumns, or
						// the hidden column would never match any Case branch.
						hide.AppendLine($"Case &{webform.GetVariable("GridColumn")}.AttributeName =!\"{att.DataName}\"");
						hide.AppendLine($"{att.Attribute.GetControlName(Instance.Model)}.Visible = False");
						if (WebSecurity)
						{
							hide.AppendLine($"&{att.GetVariable("IsVisibleVariable")} = false");
						}
					}

					foreach (VariableNode var in visibleVariables)
					{
						code.AppendLine($"&{var.VariableName}.Visible = true");
						if (WebSecurity)
						{
							code.AppendLine($"&{var.GetVariable("IsVisibleVariable")} = true");
						}
						hide.AppendLine($"Case &{webform.GetVariable("GridColumn")}.AttributeName =!\"&{var.DataName}\"");
						hide.AppendLine($"&{var.VariableName}.Visible = False");
						if (WebSecurity)
						{
							hide.AppendLine($"&{var.GetVariable("IsVisibleVariable")} = false");
						}
					}

					foreach (SDTVariableNode var in visibleSDTVariables)
					{
						// An SDT variable is shown through its Variable control, and its security
						// variable is IsVisibleSDTVariable, not IsVisibleVariable.
						code.AppendLine($"{var.GetControl("Variable")}.Visible = true");
						if (WebSecurity)
						{
							code.AppendLine($"&{var.GetVariable("IsVisibleSDTVariable")} = true");
						}
						hide.AppendLine($"Case &{webform.GetVariable("GridColumn")}.AttributeName =!\"SDT:{var.DataName}\"");
						hide.AppendLine($"{var.GetControl("Variable")}.Visible = False");
						if (WebSecurity)
						{
							hide.AppendLine($"&{var.GetVariable("IsVisibleSDTVariable")} = false");
						}
					}

					// The list is saved after the load so that the synced column list is stored.
					code.AppendLine($"SELDAZOSaveGridColumns.Call(&Pgmname,\"{GetFullIIDPath(this)}\",&{webform.GetVariable("GridColumns")}, false)");
					// The loop tests each stored column and runs the Case branch whose key matches
					// it.
					code.AppendLine($"For &{webform.GetVariable("GridColumn")} in &{webform.GetVariable("GridColumns")}");
					code.AppendLine($"If &{webform.GetVariable("GridColumn")}.ShowAttribute = False");
					code.AppendLine("Do Case");
					code.AppendLine(hide.ToString());
					code.AppendLine($"EndCase");
					code.AppendLine($"EndIf");
					code.AppendLine("EndFor");

					return code.ToString();
				}
			}

			return null;
		}

		// Builds code that opens the column selection popup for this grid and then refreshes.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("SelectColumns")]
		public string GenerateSelectColumnsMethod()
		{
			// With WebSecurity on, no code is built and null is returned, although HideShowColumns
			// is still generated.
			if (AllowRuntimeColumnSelection && !WebSecurity)
			{
				IEnumerable<AttributeNode> availableColumns;
				IEnumerable<VariableNode> visibleVariables;
				IEnumerable<SDTVariableNode> visibleSDTVariables;
				GetHideableColumns(out availableColumns, out visibleVariables, out visibleSDTVariables);

				StringBuilder code = new StringBuilder();

				if (!availableColumns.IsEmpty() || !visibleVariables.IsEmpty() || !visibleSDTVariables.IsEmpty())
				{
					// As in HideShowColumns, the popup call is emitted only when there is at least
					// one hideable column.
					code.AppendFormat("SELDAZOSelectColumns.Popup(&Pgmname,\"{0}\")\n", GetFullIIDPath(this));
					code.AppendFormat("refresh\n");

					return code.ToString();
				}
			}

			return null;
		}

		// Returns empty text when both AllowSelection and GenerateOnLineActivateEvent are set, and
		// null otherwise.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine()
		{
			if (AllowSelection && GenerateOnLineActivateEvent)
			{
				return string.Empty;	
			}

			return null;
		}

		#endregion
	}
}
