/*
 * Generates source-code fragments for a web grid node. The class attributes declare the controls,
 * variables and methods a grid contributes, with names built from its InternalName. The Generate
 * methods supply the code for each declared method, or return null when the grid's settings do not
 * call for it. Column-selection code is produced only when runtime column selection is enabled and
 * GetHideableColumns, in the companion file, finds at least one hideable column. The save-settings
 * override appends column persistence after the base save code. GetMethod intercepts the grid-view
 * switch event before deferring to the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Entities.Conventions;
using Jalnora.SELDAZO.Common.Web;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.UI;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;
using Artech.Common.Collections;
using Artech.Common.Extensions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The {InternalName} placeholders in the control, variable and method declarations below are
	// name templates for the code generated for this grid.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[ControlDef("SelectColumns", ControlType_Enum.Action, ControlVisibilityType_Enum.AllowsUserCustomization, "K2BSelectColumns{InternalName}")]
	[ControlDef("ExportControl", ControlType_Enum.Action, ControlVisibilityType_Enum.AllowsUserCustomization, "Export_{InternalName}")]
	[ControlDef("OrderByUC", ControlType_Enum.Action, ControlVisibilityType_Enum.AllowsUserCustomization, "OrderByUC_{InternalName}")]
	[ControlDef("GridTotalsUC", ControlType_Enum.Action, ControlVisibilityType_Enum.AllowsUserCustomization, "GridTotalsUC_{InternalName}")]
	[ControlDef("GridFiltersUC", ControlType_Enum.Action, ControlVisibilityType_Enum.AllowsUserCustomization, "GridFiltersUC_{InternalName}")]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Action, ControlVisibilityType_Enum.AllowsUserCustomization, "ColumnFilterSections_{InternalName}")]

	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.AllowsUserCustomization, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.AllowsUserCustomization, "ExcelFileName_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.AllowsUserCustomization, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.AllowsUserCustomization, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.AllowsUserCustomization, "GridOrders_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.AllowsUserCustomization, "GridTotal_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.AllowsUserCustomization, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.AllowsUserCustomization, "GridColumns_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.AllowsUserCustomization, "GridColumn_{InternalName}", true)]

	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_OnLineActivate({InternalName})'")]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.AllowsUserCustomization, "{InternalName}.OnLineActivate")]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.AllowsUserCustomization, "'Export_{InternalName}'")] // ON CLICK event for the export button
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.AllowsUserCustomization, "'E_HideShowColumns({InternalName})'")]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.AllowsUserCustomization, "'E_SelectColumns({InternalName})'")]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.AllowsUserCustomization, "OrderByUC_{InternalName}.OrderByChanged")]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ToggleContentView_{InternalName}'")]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{

		#region methods and events	
		// Three guards each return null. The first needs runtime column selection, the second a
		// grid-columns reference, and the third at least one hideable column. When all pass, it
		// emits two lines: a popup call keyed by the program name and this grid's Name, then a
		// refresh. For a grid named Grid1 that is K2BSelectColumns.Popup(&Pgmname,"Grid1")
		// followed by refresh.
		[BaseDesignerNodeMethodImplementer("SelectColumns")]
		public string GenerateSelectColumnsMethod()
		{
			if (!GetAllowRuntimeColumnSelectionValue())
				return null;

			if (!HasGridColumnsReference())
				return null;

			IEnumerable<AttributeNode> hideableAtts;
			IEnumerable<VariableNode> hideableVars;
			IEnumerable<SDTVariableNode> hideableSDTVars;
			GetHideableColumns(out hideableAtts, out hideableVars, out hideableSDTVars);

			// With all three lists empty there is no column the user could toggle, so no popup
			// event is produced.
			if (hideableAtts.IsEmpty() && hideableVars.IsEmpty() && hideableSDTVars.IsEmpty())
				return null;

			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("K2BSelectColumns.Popup(&Pgmname,\"{0}\")\n", this.Name);
			sb.AppendFormat("refresh\n");

			return sb.ToString();
		}

		// An empty string, unlike null, means the subroutine is produced, though with no body. The
		// condition matches GenerateOnLineActivateEventCode, so the event's Do call and this
		// subroutine are produced together or not at all.
		[BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine()
		{
			if (this.AllowSelection && this.GenerateOnLineActivateEvent)
				return string.Empty;
			else
				return null;
		}

		[BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode()
		{
			// The emitted text is "Do " followed by the name that GetMethod resolves for the
			// OnLineActivateSubroutine declaration.
			if (this.AllowSelection && this.GenerateOnLineActivateEvent)
				return String.Format("Do {0}", this.GetMethod("OnLineActivateSubroutine"));
			else
				return null;
		}

		// Only SwitchToGridView is handled here, and it yields null when no child has content
		// views. Every other method falls through to the base implementation.
		public override string GetMethod(MethodDefAttribute method)
		{
			switch (method.Name)
			{
				case "SwitchToGridView":
					if (!this.ChildHasContentViews())
						return null;
					else
						return this.GenerateSwitchGridViewCode();
			}

			return base.GetMethod(method);
		}

		// Returns null when the grid has no GridColumnsNode child. Otherwise
		// Grid.AddSwitchGridViewCode writes into the builder, using this grid's name and the
		// content view options available to it.
		public string GenerateSwitchGridViewCode()
		{
			GridColumnsNode gridColumnsNode = base.GetChildByType<GridColumnsNode>();
			if (gridColumnsNode == null)
				return null;

			StringBuilder resultSb = new StringBuilder();
			Grid.AddSwitchGridViewCode(gridColumnsNode, this.Name, Grid.GetAvailableContentViewOptions(this), resultSb);
			
			return resultSb.ToString();
		}

		// Base save code is written first, and the column and order-by code is appended after it.
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			base.AppendSpecificSaveSettingsCode(sb);

			if (GetAllowRuntimeColumnSelectionValue())
			{
				// The GridColumns and GridColumn variable names come from the root web form, not
				// from this node.
				WebFormNode webForm = this.Instance.Root as WebFormNode;

				IEnumerable<AttributeNode> hideableAtts;
				IEnumerable<VariableNode> hideableVars;
				IEnumerable<SDTVariableNode> hideableSDTVars;
				GetHideableColumns(out hideableAtts, out hideableVars, out hideableSDTVars);

				if (!hideableAtts.IsEmpty() || !hideableVars.IsEmpty() || !hideableSDTVars.IsEmpty())
				{
					// The generated sequence loads the available columns and then reads this
					// grid's saved column list. It loops over each column and sets ShowAttribute
					// from the matching visibility variable. Finally it saves the list and runs
					// HideShowColumns to apply it.
					sb.AppendLine("Do " + this.GetMethod("LoadAvailableColumns"));
					sb.AppendLine(String.Format("K2BLoadGridColumns.Call(&Pgmname, !\"{1}\", &{0})", webForm.GetVariableName("GridColumns"), this.Name));
					sb.AppendLine(String.Format("For &{0} In &{1}", webForm.GetVariableName("GridColumn"), webForm.GetVariableName("GridColumns")));
					sb.AppendLine("\tDo Case");
					foreach (AttributeNode att in hideableAtts)
					{
						// Case keys tell column kinds apart: attributes match their plain name,
						// variables are prefixed with "&", and SDT variables with "SDT:". A
						// variable named Total matches "&Total".
						sb.AppendLine(String.Format("\tCase &{1}.AttributeName = !\"{0}\"", att.Name, webForm.GetVariableName("GridColumn")));
						sb.AppendLine(String.Format("\t\t&{1}.ShowAttribute = &{0}", att.GetVariableName("IsVisibleVariable"), webForm.GetVariableName("GridColumn")));
					}
					foreach (VariableNode var in hideableVars)
					{
						sb.AppendLine(String.Format("\tCase &{1}.AttributeName = !\"&{0}\"", var.Name, webForm.GetVariableName("GridColumn")));
						sb.AppendLine(String.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetVariableName("IsVisibleVariable"), webForm.GetVariableName("GridColumn")));
					}
					foreach (SDTVariableNode sdtVar in hideableSDTVars)
					{
						sb.AppendLine(String.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", sdtVar.Name, webForm.GetVariableName("GridColumn")));
						sb.AppendLine(String.Format("\t\t&{1}.ShowAttribute = &{0}", sdtVar.GetVariableName("IsVisibleSDTVariable"), webForm.GetVariableName("GridColumn")));
					}
					sb.AppendLine("\t\tEndCase");
					sb.AppendLine("EndFor");
					sb.AppendLine(String.Format("K2BSaveGridColumns.Call(&Pgmname, !\"{1}\",&{0}, True)", webForm.GetVariableName("GridColumns"), this.Name));
					sb.AppendLine(String.Format("Do {0}", this.GetMethod("HideShowColumns")));
				}
			}

			// The selected order is copied from the grid-settings variable only when both the
			// order-by control and the order-by UI are generated. Unlike the column code, these
			// names come from this node's GetVariableName.
			if (this.ShouldGenerateOrderByUserControl() && this.ShouldGenerateOrderByUI())
 				sb.AppendLine("&" + GetVariableName("SelectedOrderBy") + " = &" + GetVariableName("GridSettingsOrderedBy"));
		}

		// Each combo under Columns/Combo appends its Load-event initialization, with an empty
		// string as the first argument.
		internal override void LoadComboActions(StringBuilder sb)
		{
			foreach (IInitialize combo in this.SelectElements("Columns/Combo"))
				sb.Append(combo.Initialize(string.Empty, Event_Type.Load));
		}
		#endregion
	}
}
