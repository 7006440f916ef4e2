/*
 * Turns a grid node's designer settings into generated source text for a web panel's grid events
 * and subroutines. The class attributes declare the user controls, variables and methods a grid
 * brings in, each with a name pattern built around {InternalName}. Methods tagged with
 * BaseDesignerNodeMethodImplementer return the body text for the method of that name, or null when
 * its setting is off or there is nothing to emit. The hide/show and select-columns generators both
 * use GetHideableColumns and apply the same empty check, and GetMethod handles SwitchToGridView
 * before deferring other methods to the base class.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region UserControl methods overw
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NonRemovable, "GridFiltersUC_{InternalName}", false)]
	#endregion
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription="Name", CaptionProperties="InternalName")]
	#region Parser methods definitions
	#region UserControl methods overw
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NonRemovable, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NonRemovable, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NonRemovable, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NonRemovable, "OrderByUC_{InternalName}", false)]
	#endregion
	#region Variables
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.NonRemovable, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.NonRemovable, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.NonRemovable, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.NonRemovable, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.NonRemovable, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.NonRemovable, "GridColumn_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.NonRemovable, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.NonRemovable, "GridOrder_{InternalName}", true)]

	[VariableDef("GridOrders", VariableVisibilityType_Enum.NonRemovable, "GridOrders_{InternalName}", true)]
	#endregion
	#region Methods
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.NonRemovable, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.NonRemovable, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.NonRemovable, "OrderByUC_{InternalName}.OrderByChanged", true)]
	#region UserControl methods overw
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NonRemovable, "Export_{InternalName}", false)]
	#endregion
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NonOverwritten, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NonRemovable, "'E_HideShowColumns({InternalName})'", true)]
	#region OnLineActivate
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.NonRemovable, "{InternalName}.OnLineActivate", true)]
	#endregion
	#endregion
	#endregion
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		#region Parser Methods
		#region HideShowColumns

		// Builds the body in two buffers: stHSCC gets the straight-line code, and stHSCC2 collects
		// Case branches that are spliced into a loop at the end. The generated code loads the
		// saved column list, sets every hideable column visible, saves the list, then hides each
		// column whose entry has ShowAttribute = False.
		[BaseDesignerNodeMethodImplementer("HideShowColumns")]
		public string GenerateHideShowColumnsMethod()
		{
			StringBuilder stHSCC = null;
			if (AllowRuntimeColumnSelection)
			{
				stHSCC = new StringBuilder();
				#region Exported Columns
				IEnumerable<AttributeNode> attributeColumns;
				IEnumerable<VariableNode> variableColumns;
				IEnumerable<SDTVariableNode> sdtVaririableColumns;
				GetHideableColumns(out attributeColumns, out variableColumns, out sdtVaririableColumns);
				// The setting can be on while the grid has no hideable columns; then no body is
				// produced at all.
				if (attributeColumns.IsEmpty() && variableColumns.IsEmpty() && sdtVaririableColumns.IsEmpty())
					return null;
				// The column-list variable names (GridColumns, GridColumn) are taken from the
				// enclosing WebFormNode, not from this grid, so the grid needs a form ancestor.
				WebFormNode form = this.GetParentByType<WebFormNode>() as WebFormNode;
				stHSCC.AppendLine("Do " + this.GetMethodName("LoadAvailableColumns"));
				stHSCC.AppendLine("SELDAZOLoadGridColumns.Call(&Pgmname,\"" + ((IBaseDesignerNode)this).Name + "\",&" + form.GetVariableName("GridColumns") + ")");
				stHSCC.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
				StringBuilder stHSCC2 = new StringBuilder();
				foreach (AttributeNode ColumnNode in attributeColumns)
				{
					string columnControlName = Jalnora.SELDAZO.ObjectDesigner.ODIntegrationHelpers.GetAttributeControlName(ColumnNode.AttributeName, ParentObject.Name);
					// Resetting every column to visible first means a column that was hidden
					// before but is now shown in the saved list ends up visible, because only
					// hidden entries get a Case branch.
					stHSCC.AppendLine(columnControlName + ".Visible = true");
					// In visible-property mode, each column also gets a companion
					// IsVisibleVariable that is kept in step with the control's Visible property.
					if (UseVisiblePropertyOnHideShowColumns)
					{
						stHSCC.AppendLine("&" + ColumnNode.GetVariableName("IsVisibleVariable") + " = true");
					}
					// Attribute columns are matched by their bare name, variables by "&" plus the
					// name, and SDT columns by "SDT:" plus the name. These prefixes keep the three
					// kinds distinct in the one saved list. For example, an attribute CustomerName
					// and a variable Total produce the keys CustomerName and &Total.
					stHSCC2.AppendLine("Case &" + form.GetVariableName("GridColumn") + ".AttributeName =!\"" + ColumnNode.Name + "\"");
					stHSCC2.AppendLine(columnControlName + ".Visible = False");
					if (UseVisiblePropertyOnHideShowColumns)
					{
						stHSCC2.AppendLine("&" + ColumnNode.GetVariableName("IsVisibleVariable") + " = false");
					}
				}
				foreach (VariableNode variable in variableColumns)
				{
					stHSCC.AppendLine("&" + variable.VariableName + ".Visible = true");
					if (UseVisiblePropertyOnHideShowColumns)
					{
						stHSCC.AppendLine("&" + variable.GetVariableName("IsVisibleVariable") + " = true");
					}
					stHSCC2.AppendLine("Case &" + form.GetVariableName("GridColumn") + ".AttributeName =!\"&" + variable.Name + "\"");
					stHSCC2.AppendLine("&" + variable.VariableName + ".Visible = False");
					if (UseVisiblePropertyOnHideShowColumns)
					{
						stHSCC2.AppendLine("&" + variable.GetVariableName("IsVisibleVariable") + " = false");
					}
				}
				foreach (SDTVariableNode sdtVaririableColumn in sdtVaririableColumns)
				{
					// Unlike attribute and variable columns, SDT columns use the
					// IsVisibleSDTVariable name and the "Variable" control name.
					string SDTColumnVisibilityVariable = sdtVaririableColumn.GetVariableName("IsVisibleSDTVariable");
					string SDTColumnName = sdtVaririableColumn.Name;
					stHSCC.AppendLine(sdtVaririableColumn.GetControlName("Variable") + ".Visible = true");
					if (UseVisiblePropertyOnHideShowColumns)
					{
						stHSCC.AppendLine("&" + SDTColumnVisibilityVariable + " = true");
					}
					stHSCC2.AppendLine("Case &" + form.GetVariableName("GridColumn") + ".AttributeName =!\"SDT:" + SDTColumnName + "\"");
					stHSCC2.AppendLine(sdtVaririableColumn.GetControlName("Variable") + ".Visible = False");
					if (UseVisiblePropertyOnHideShowColumns)
					{
						stHSCC2.AppendLine("&" + SDTColumnVisibilityVariable + " = false");
					}
				}
				// The list is saved before the hide loop, so the synced list is what gets stored.
				stHSCC.AppendLine("SELDAZOSaveGridColumns.Call(&Pgmname,\"" + ((IBaseDesignerNode)this).Name + "\",&" + form.GetVariableName("GridColumns") + ", false)");
				stHSCC.AppendLine("For &" + form.GetVariableName("GridColumn") + " in &" + form.GetVariableName("GridColumns"));
				stHSCC.AppendLine("If &" + form.GetVariableName("GridColumn") + ".ShowAttribute = False");
				stHSCC.AppendLine("Do Case");
				// Every Case branch gathered above goes inside a single Do Case, which is
				// evaluated once for each hidden entry in the list.
				stHSCC.AppendLine(stHSCC2.ToString());
				stHSCC.AppendLine("EndCase");
				stHSCC.AppendLine("EndIf");
				stHSCC.AppendLine("EndFor");
				#endregion
				return stHSCC.ToString();
			}
			return null;
		}
		#endregion
		#region SelectColumns
		[BaseDesignerNodeMethodImplementer("SelectColumns")]
		public string GenerateSelectColumnsMethod()
		{
			StringBuilder stSC = null;
			// The popup is only generated when columns are hidden through the controls themselves.
			// With visible-property mode on, this returns null.
			if (AllowRuntimeColumnSelection && !UseVisiblePropertyOnHideShowColumns)
			{
				stSC = new StringBuilder();
				#region Columns Selection validations
				IEnumerable<AttributeNode> attributeColumns;
				IEnumerable<VariableNode> variableColumns;
				IEnumerable<SDTVariableNode> sdtVaririableColumns;
				GetHideableColumns(out attributeColumns, out variableColumns, out sdtVaririableColumns);
				// This is the same empty check as in the hide/show generator, so the popup is
				// generated only when there is at least one hideable column.
				if (!attributeColumns.IsEmpty() || !variableColumns.IsEmpty() || !sdtVaririableColumns.IsEmpty())
				{
					// The grid's designer name is passed to the popup; the hide/show code uses the
					// same key when it loads and saves the columns.
					stSC.AppendFormat("SELDAZOSelectColumns.Popup(&Pgmname,\"{0}\")\n", ((IBaseDesignerNode)this).Name);
					stSC.AppendFormat("refresh\n");
				}
				else
					return null;
				#endregion
				return stSC.ToString();
			}
			return null;
		}

		#endregion
		#region OnLineActivateSubroutine
		[BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine()
		{
			// An empty string stands for a subroutine with an empty body, which is not the same as
			// null. The condition matches the one in the event generator, so the event only calls
			// this subroutine when it is also generated.
			if (AllowSelection && GenerateOnLineActivateEvent)
				return String.Empty;
			else
				return null;
		}
		#endregion
		#region OnLineActivateEvent

		[BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode()
		{
			// The call uses the resolved name of the subroutine, so it follows the {InternalName}
			// pattern declared on the class.
			if (AllowSelection && GenerateOnLineActivateEvent)
				return String.Format("Do {0}", this.GetMethodName("OnLineActivateSubroutine"));
			else
				return null;
		}
		#endregion
		#region SwitchToGridView
		// SwitchToGridView has no implementer attribute, so it is handled here. When
		// AllowContentViewSwitch is off the result is null, and any other method name goes to the
		// base class.
		public override string GetMethod(MethodDefAttribute method)
		{
			if (method.Name == "SwitchToGridView")
			{
				if (!AllowContentViewSwitch)
					return null;
				return GenerateSwitchGridViewCode();
			}
			return base.GetMethod(method);
		}
		#endregion
		#endregion
		#region Switch to agrid view code
		public string GenerateSwitchGridViewCode()
		{
			// The code is built from the GridColumnsNode child; without that child the method
			// returns null rather than an empty string.
			GridColumnsNode grid = base.GetChildByType<GridColumnsNode>();
			StringBuilder codeToUse = new StringBuilder();
			// The helper appends into codeToUse using the control's internal name and the
			// content-view options this node makes available.
			if ((grid != null))
				Grid.AddSwitchGridViewCode(grid, Jalnora.SELDAZO.ObjectDesigner.ODIntegrationHelpers.GetControlInternalName(((IBaseDesignerNode)this).Name), Grid.GetAvailableContentViewOptions(this), codeToUse);
			else
				return null;
			return codeToUse.ToString();
		}
		#endregion
	}
}
