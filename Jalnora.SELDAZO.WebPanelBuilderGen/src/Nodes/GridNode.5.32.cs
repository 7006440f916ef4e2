/*
 * Generates source-code text for the methods a web panel grid declares in its attributes. Each
 * name pattern embeds {InternalName}, and each generator tagged with
 * BaseDesignerNodeMethodImplementer returns the body for one declared method, or null when its
 * conditions aren't met. The hide/show generator emits code that loads the saved column list,
 * makes every hideable column visible, saves the list, then hides the columns marked as not shown.
 * The select-columns, line-activate and switch-view generators emit short fragments gated on grid
 * settings, and GetMethod routes SwitchToGridView past the base class.
 */
using Jalnora.Udm.Framework.Links;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.DataManipulations;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true )]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Static, "GridTotal_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Static, "GridTotals_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Static, "GridOrders_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.DataUserControl, ControlVisibilityType_Enum.Static, "ColumnFilterSections_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Static, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Static, "GridOrder_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Static, "GridColumns_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Static, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Static, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Static, "ExcelFileName_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.DataUserControl, ControlVisibilityType_Enum.Static, "Export_{InternalName}", false)]
	[MethodDef("HideShowColumns", MethodType_Enum.Internal, MethodVisibilityType_Enum.Static, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Internal, MethodVisibilityType_Enum.Internal, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Link, MethodVisibilityType_Enum.Static, "{InternalName}.OnLineActivate", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Link, MethodVisibilityType_Enum.Static, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Link, MethodVisibilityType_Enum.Static, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("OrderByUC", ControlType_Enum.DataUserControl, ControlVisibilityType_Enum.Static, "OrderByUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.DataUserControl, ControlVisibilityType_Enum.Static, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.DataUserControl, ControlVisibilityType_Enum.Static, "GridFiltersUC_{InternalName}", false)]
	[MethodDef("ExportEvent", MethodType_Enum.Link, MethodVisibilityType_Enum.Static, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Link, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.DataUserControl, ControlVisibilityType_Enum.Static, "SELDAZOSelectColumns{InternalName}", false)]

	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
		// Body is built in two buffers: sb holds the straight-line code, while visibilityVars
		// collects Case branches that are spliced into a Do Case near the end.
		[BaseDesignerNodeMethodImplementer(method: "HideShowColumns")]
		public string GenerateHideShowColumnsMethod()
		{
			StringBuilder sb;
			IEnumerable<AttributeNode> columns;
			IEnumerable<VariableNode> variables;
			IEnumerable<SDTVariableNode> sdtVars;
			WebFormNode form;

			StringBuilder visibilityVars;
			// Runtime column selection being off yields no method at all.
			if (!GetAllowRuntimeColumnSelectionValue())
			{
				return null;
			}
			sb = new StringBuilder();
			GetHideableColumns(out columns, out variables, out sdtVars);
			// Returns null only when all three kinds of hideable column are empty; one column of
			// any kind is enough to emit code.
			if (columns.IsEmpty() && variables.IsEmpty() && sdtVars.IsEmpty())
			{
				return null;
			}
			form = WebBaseNode.WebForm as WebFormNode;
			// Order matters: the load subroutine and the call that fills the form's GridColumns
			// collection run before any visibility is touched.
			sb.AppendLine($"Do {LoadAvailableColumnsMethod}");
			sb.AppendLine($"SELDAZOLoadGridColumns.Call(&Pgmname,\"{InternalName}\",&{form.GridColumns})");
			sb.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
			visibilityVars = new StringBuilder();
			// Every column is first set visible unconditionally, so a column missing from the
			// saved list stays shown; its Case branch only hides it when the loop below meets its
			// name. For a column whose InternalName is Amount, the branch tests AttributeName
			// against "Amount".
			foreach (AttributeNode column in columns)
			{
				sb.AppendLine($"{column.Attribute.GetControlName(WebBaseNode.KBObject)}.Visible = true");
				// When the grid object has been accessed, the visibility state is also mirrored
				// into the column's IsVisibleVariable, both in the reset and in the hiding branch.
				if (HasAccesedGridObject)
				{
					sb.AppendLine($"&{column.IsVisibleVariable} = true");
				}
				visibilityVars.AppendLine($"Case &{form.GridColumn}.AttributeName =!\"{column.InternalName}\"");
				visibilityVars.AppendLine($"{column.Attribute.GetControlName(WebBaseNode.KBObject)}.Visible = False");
				if (HasAccesedGridObject)
				{
					visibilityVars.AppendLine($"&{column.IsVisibleVariable} = false");
				}
			}
			foreach (VariableNode variable in variables)
			{
				sb.AppendLine($"&{variable.VariableName}.Visible = true");
				if (HasAccesedGridObject)
				{
					sb.AppendLine($"&{variable.IsVisibleVariable} = true");
				}
				// Variables are matched by InternalName with a leading "&", which keeps their keys
				// apart from plain attribute names.
				visibilityVars.AppendLine($"Case &{form.GridColumn}.AttributeName =!\"&{variable.InternalName}\"");
				visibilityVars.AppendLine($"&{variable.VariableName}.Visible = False");
				if (HasAccesedGridObject)
				{
					visibilityVars.AppendLine($"&{variable.IsVisibleVariable} = false");
				}
			}
			foreach (SDTVariableNode sdtVar in sdtVars)
			{
				sb.AppendLine($"{sdtVar.Variable}.Visible = true");
				if (HasAccesedGridObject)
				{
					sb.AppendLine($"&{sdtVar.IsVisibleSDTVariable} = true");
				}
				// SDT members are matched with an "SDT:" prefix, a third key form distinct from
				// attributes and variables.
				visibilityVars.AppendLine($"Case &{form.GridColumn}.AttributeName =!\"SDT:{sdtVar.InternalName}\"");
				visibilityVars.AppendLine($"{sdtVar.Variable}.Visible = False");
				if (HasAccesedGridObject)
				{
					visibilityVars.AppendLine($"&{sdtVar.IsVisibleSDTVariable} = false");
				}
			}
			// Saving happens after the reset and before the hiding loop, so the stored list
			// reflects the current program's columns.
			sb.AppendLine($"SELDAZOSaveGridColumns.Call(&Pgmname,\"{InternalName}\",&{form.GridColumns}, false)");
			// Only entries with ShowAttribute False reach the Case, so each hidden column turns
			// off its own control through the branch built above.
			sb.AppendLine($"For &{form.GridColumn} in &{form.GridColumns}");
			sb.AppendLine($"If &{form.GridColumn}.ShowAttribute = False");
			sb.AppendLine("Do Case");
			sb.AppendLine(visibilityVars.ToString());
			sb.AppendLine("EndCase");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			return sb.ToString();
		}
		[BaseDesignerNodeMethodImplementer(method: "SelectColumns")]
		public string GenerateSelectColumnsMethod()
		{
			StringBuilder sb;
			IEnumerable<AttributeNode> columns;
			IEnumerable<VariableNode> variables;
			IEnumerable<SDTVariableNode> sdtVars;

			// The popup is emitted only when runtime selection is on and the grid object has not
			// been accessed; otherwise, or with no hideable columns, the result is null.
			if (GetAllowRuntimeColumnSelectionValue() && !HasAccesedGridObject)
			{
				sb = new StringBuilder();
				GetHideableColumns(out columns, out variables, out sdtVars);
				if (!columns.IsEmpty() || !variables.IsEmpty() || !sdtVars.IsEmpty())
				{
					sb.AppendFormat("SELDAZOSelectColumns.Popup(&Pgmname,\"{0}\")\n", InternalName);
					// Lines end with "\n" rather than AppendLine, and the refresh follows the
					// popup call.
					sb.AppendFormat("refresh\n");
					return sb.ToString();
				}
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer(method: "OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine()
		{
			// Returns an empty string rather than null under the same condition that makes the
			// event below emit a Do of this subroutine, so the subroutine exists whenever it is
			// called.
			if (AllowSelection && GenerateOnLineActivateEvent)
				return string.Empty;
			return null;
		}

		[BaseDesignerNodeMethodImplementer(method: "OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode()
		{
			// The event body is a single Do line naming the subroutine generated above.
			if (AllowSelection && GenerateOnLineActivateEvent)
				return string.Format("Do {0}", OnLineActivateSubroutineMethod);
			return null;
		}


		// Only SwitchToGridView is handled here, returning null when content views aren't
		// supported; every other method name goes to the base class.
		public override string GetMethod(MethodDefAttribute method)
		{
			if (method.Name.Equals("SwitchToGridView"))
			{
				if (!IsContentViewsSupported)
				{
					return null;
				}
				return this.GenerateSwitchGridViewCode();
			}
			return base.GetMethod(method);
		}

		public string GenerateSwitchGridViewCode()
		{
			GridColumnsNode gridColumnNode = null;
			StringBuilder stringBuilder = new StringBuilder();

			// Without a GridColumnsNode child no code is produced; with one, the switch code
			// targets the control named "WebForm_" followed by InternalName, formatted with the
			// invariant culture.
			if ((gridColumnNode = this.GetChildByType<GridColumnsNode>()) != null)
			{
				Grid.AddSwitchGridViewCode(gridColumnNode, string.Format(CultureInfo.InvariantCulture, "WebForm_{0}", new object[] { this.InternalName }), Grid.GetAvailableContentViewOptions(this), stringBuilder);
				return stringBuilder.ToString();
			}
			return null;
		}
	}
}
