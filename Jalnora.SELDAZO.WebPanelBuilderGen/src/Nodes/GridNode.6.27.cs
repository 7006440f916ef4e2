/*
 * Part of GridNode that turns a grid's design settings into generated event and subroutine source
 * text. The class attributes declare the internal variables, controls and methods, whose name
 * templates carry the grid's InternalName. Each method marked BaseDesignerNodeMethodImplementer
 * supplies the body for the MethodDef of the same name. The GetMethod override handles
 * SwitchToGridView. Every generator returns null when its feature is off or there is nothing to
 * emit, and returns text (which may be empty) otherwise.
 */
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Generated;
using Jalnora.SELDAZO.Common.WorkWithPlus.Properties;
using Artech.Common.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The {InternalName} placeholder in each template keeps the names of one grid apart from those
	// of any other grid on the same form.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet=true)]
	
	//Variables
	[VariableDef("GridColumn", VariableVisibilityType.Internal, "GridColumn_{InternalName}")]
	[VariableDef("GridColumns", VariableVisibilityType.Internal, "GridColumns_{InternalName}")]
	[VariableDef("GridTotal", VariableVisibilityType.Internal, "GridTotal_{InternalName}")]
	[VariableDef("GridTotals", VariableVisibilityType.Internal, "GridTotals_{InternalName}")]
	[VariableDef("GridOrder", VariableVisibilityType.Internal,"GridOrder_{InternalName}")]
	[VariableDef("GridOrders", VariableVisibilityType.Internal, "GridOrders_{InternalName}")]
	[VariableDef("SelectedOrderBy", VariableVisibilityType.Internal, "SelectedOrderBy_{InternalName}")]
	[VariableDef("ErrorMesasge", VariableVisibilityType.Internal, "ExcelErr_{InternalName}")]
	[VariableDef("ExcelFileName", VariableVisibilityType.Internal, "ExcelFileName_{InternalName}")]
	//Variables - Controls
	[ControlDef("ColumnFilterSections", ControlType.UserControl, ControlVisibilityType.Internal, "ColumnFilterSections_{InternalName}")]
	[ControlDef("ExportControl", ControlType.UserControl, ControlVisibilityType.Internal, "Export_{InternalName}")]
	[ControlDef("OrderByUC", ControlType.UserControl, ControlVisibilityType.Internal, "OrderByUC_{InternalName}")]
	[ControlDef("GridTotalsUC", ControlType.UserControl, ControlVisibilityType.Internal, "GridTotalsUC_{InternalName}")]
	[ControlDef("GridFiltersUC", ControlType.UserControl, ControlVisibilityType.Internal, "GridFiltersUC_{InternalName}")]
	[ControlDef("SelectColumns", ControlType.UserControl, ControlVisibilityType.Internal, "SELDAZOSelectColumns{InternalName}")]
	//Methods
	[MethodDef("SwitchToGridView", MethodType.Event, MethodVisibilityType.Internal, "'ToggleContentView_{InternalName}'")]
    [MethodDef("OnLineActivateSubroutine", MethodType.Subroutine, MethodVisibilityType.Public, "'U_OnLineActivate({InternalName})'")]
    [MethodDef("OnLineActivateEvent", MethodType.Event, MethodVisibilityType.External, "{InternalName}.OnLineActivate" )]    
	[MethodDef("ExportEvent", MethodType.Event, MethodVisibilityType.External, "'Export_{InternalName}'" )]
	[MethodDef("SelectColumns", MethodType.Event, MethodVisibilityType.External, "'E_SelectColumns({InternalName})'")]
	[MethodDef("HideShowColumns", MethodType.Subroutine, MethodVisibilityType.External, "'E_HideShowColumns({InternalName})'")]	
	[MethodDef("OrderByUCClick", MethodType.Event, MethodVisibilityType.External, "OrderByUC_{InternalName}.OrderByChanged")]
	public class GridNode : BaseGridNode,IVariablesGenerator, IGrid, Jalnora.SELDAZO.ObjectDesigner.Interop.IGenerateObject
	{
		// Builds the HideShowColumns subroutine. At runtime it reloads the stored column list,
		// makes every hideable column visible, saves the list, and then hides each column whose
		// ShowAttribute is False.
		[BaseDesignerNodeMethodImplementer("HideShowColumns")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateHideShowColumnsMethod()
		{
			// When runtime column selection is off, the method skips all of this and returns null.
			if (GetAllowRuntimeColumnSelectionValue())
			{
				StringBuilder code = new StringBuilder();
				
				System.Collections.Generic.IEnumerable<AttributeNode> attributes;
				System.Collections.Generic.IEnumerable<VariableNode> vars;
				System.Collections.Generic.IEnumerable<SDTVariableNode> sdtVars;
				// The three out sequences hold the columns the user may hide: attributes, plain
				// variables and SDT variables.
				GetHideableColumns(out attributes, out vars, out sdtVars);
				// The code is emitted only if at least one of the three sequences has items; if
				// all are empty, control falls through to return null.
				if (!attributes.IsEmpty() || !vars.IsEmpty() || !sdtVars.IsEmpty())
				{
					// The GridColumn and GridColumns names come from the parent web form's
					// properties, not from this node's own VariableDefs.
					WebFormNode webForm = (this.Parent) as WebFormNode;

					// LoadAvailableColumns runs before SELDAZOLoadGridColumns, so the collection
					// it fills exists when the saved columns are loaded into it.
					code.AppendLine("Do " + this.GetMethod("LoadAvailableColumns"));
					code.AppendLine("SELDAZOLoadGridColumns.Call(&Pgmname,\"" + GridId + "\",&" + webForm.GetProperty("GridColumns") + ")");
					code.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");

					// Case branches go into a separate builder so they can be placed inside the Do
					// Case block after the visibility resets.
					StringBuilder hideCode = new StringBuilder();
					foreach (AttributeNode attributeNode in attributes)
					{
						// Every column first becomes visible so that a column hidden on an earlier
						// run does not stay hidden once its entry says to show it.
						code.AppendLine("&" + attributeNode.Variable + ".Visible = true");
						if (AllowRuntimeColumnSelectionPerAttribute)
						{
							code.AppendLine("&" + attributeNode.GetProperty("IsVisibleVariable") + " = true");
						}
						// Each column kind is matched against AttributeName in its own form. An
						// attribute uses its bare name, a variable gets a leading "&" (a variable
						// named Total matches "&Total"), and an SDT variable gets an "SDT:"
						// prefix.
						hideCode.AppendLine("Case &" + webForm.GetProperty("GridColumn") + ".AttributeName =!\"" + Name(attributeNode) + "\"");
						hideCode.AppendLine("&" + attributeNode.Variable + ".Visible = False");
						if (AllowRuntimeColumnSelectionPerAttribute)
						{
							hideCode.AppendLine("&" + attributeNode.GetProperty("IsVisibleVariable") + " = false");
						}
					}

					foreach (VariableNode varNode in vars)
					{
						code.AppendLine("&" + varNode.Variable + ".Visible = true");
						if (AllowRuntimeColumnSelectionPerAttribute)
						{
							code.AppendLine("&" + varNode.GetProperty("IsVisibleVariable") + " = true");
						}
						hideCode.AppendLine("Case &" + webForm.GetProperty("GridColumn") + ".AttributeName =!\"&" + Name(varNode) + "\"");
						hideCode.AppendLine("&" + varNode.Variable + ".Visible = False");
						if (AllowRuntimeColumnSelectionPerAttribute)
						{
							hideCode.AppendLine("&" + varNode.GetProperty("IsVisibleVariable") + " = false");
						}
					}

					foreach (SDTVariableNode varNode in sdtVars)
					{
						code.AppendLine("&" + varNode.Variable + ".Visible = true");
						if (AllowRuntimeColumnSelectionPerAttribute)
						{
							// SDT variables keep their visibility flag in the IsVisibleSDTVariable
							// property instead of IsVisibleVariable.
							code.AppendLine("&" + varNode.GetProperty("IsVisibleSDTVariable") + " = true");
						}
						hideCode.AppendLine("Case &" + webForm.GetProperty("GridColumn") + ".AttributeName =!\"SDT:" + Name(varNode) + "\"");
						hideCode.AppendLine("&" + varNode.Variable + ".Visible = False");
						if (AllowRuntimeColumnSelectionPerAttribute)
						{
							hideCode.AppendLine("&" + varNode.GetProperty("IsVisibleSDTVariable") + " = false");
						}
					}

					// The list is saved after every column has been reset to visible and before
					// the hiding loop, so the loop reads the synced list.
					code.AppendLine("SELDAZOSaveGridColumns.Call(&Pgmname,\"" + GridId + "\",&" + webForm.GetProperty("GridColumns") + ", false)");

					code.AppendLine("For &" + webForm.GetProperty("GridColumn") + " in &" + webForm.GetProperty("GridColumns"));
					code.AppendLine("If &" + webForm.GetProperty("GridColumn") + ".ShowAttribute = False");
					code.AppendLine("Do Case");
					// hideCode already ends with a newline, so AppendLine leaves one blank line
					// before EndCase.
					code.AppendLine(hideCode.ToString());
					code.AppendLine("EndCase");
					code.AppendLine("EndIf");
					code.AppendLine("EndFor");						
					return code.ToString();
				}
			}
			return null;
		}
		// Builds the SelectColumns event, which opens the SELDAZOSelectColumns popup for this
		// grid's GridId and then refreshes. It returns null when selection is off, when
		// AllowRuntimeColumnSelectionPerAttribute is set, or when there is no hideable column.
		[BaseDesignerNodeMethodImplementer("SelectColumns")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateSelectColumnsMethod()
		{
			if (GetAllowRuntimeColumnSelectionValue())
			{
				if (AllowRuntimeColumnSelectionPerAttribute)
					return null;
				StringBuilder code = new StringBuilder();
				System.Collections.Generic.IEnumerable<AttributeNode> attributes;
				System.Collections.Generic.IEnumerable<VariableNode> vars;
				System.Collections.Generic.IEnumerable<SDTVariableNode> sdtVars;
				GetHideableColumns(out attributes, out vars, out sdtVars);
				if (attributes.IsEmpty() && vars.IsEmpty() && sdtVars.IsEmpty())
					return null;
				code.Append(string.Format("SELDAZOSelectColumns.Popup(&Pgmname,\"{0}\")\n", GridId));
				code.Append(string.Format("refresh\n"));
				return code.ToString();
			}
			return null;
		}
        // Produces an empty body rather than null when selection and the OnLineActivate event are
        // both enabled, so this subroutine exists under the same condition as the event that calls
        // it.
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
		// The event body is just a Do call to the subroutine name resolved through GetMethod.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode()
		{
			if (AllowSelection && GenerateOnLineActivateEvent)
			{
				return "Do {0}".FormatCurrent(this.GetMethod("OnLineActivateSubroutine"));
			}
			return null;
		}

		// SwitchToGridView is the only method handled here. It yields null unless
		// AllowContentViewTypeSelection is set, and every other method goes to the base
		// implementation.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetMethod(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			if (method.Name.Is("SwitchToGridView"))
			{
				if (!AllowContentViewTypeSelection)
				{
					return null;
				}
				return GenerateSwitchGridViewCode();				
			}
			return base.GetMethod(method);
		}

		// Requires a GridColumnsNode child and returns null without one. Otherwise
		// Grid.AddSwitchGridViewCode writes the code into the builder, using the GridId and the
		// content view options available for this node.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateSwitchGridViewCode()
		{
			GridColumnsNode columns = this.GetChildByType<GridColumnsNode>();
			if (columns == null)
			{
				return null;
			}
			StringBuilder sb = new StringBuilder();
			Grid.AddSwitchGridViewCode(columns, GridId, Grid.GetAvailableContentViewOptions(this), sb);
			return sb.ToString();
		}
	}
}
