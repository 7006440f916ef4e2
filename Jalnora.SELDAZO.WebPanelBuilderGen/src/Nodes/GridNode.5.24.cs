/*
 * Generates source text for a grid placed on a web panel. The class-level attributes declare, as
 * name templates containing {InternalName}, the events, subroutines, variables and user controls
 * that belong to the grid. Methods tagged with BaseDesignerNodeMethodImplementer return the body
 * for the method definition of the same name, or null when the grid's settings do not call for it.
 * GetMethod is overridden so that SwitchToGridView is produced only for mobile targets, and every
 * other definition is left to the base class.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Design;
using Artech.Architecture.UI.Framework.Helper;
using Artech.Architecture.UI.Framework.Model;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Forms.Designer;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Subroutine, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Subroutine, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Form, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Subroutine, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Subroutine, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Subroutine, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Subroutine, "OrderByUC_{InternalName}.OrderByChanged", true)]

	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Subroutine, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Subroutine, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Subroutine, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Subroutine, "GridColumns_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Subroutine, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Subroutine, "GridColumn_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Subroutine, "GridTotals_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Subroutine, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Subroutine, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Subroutine, "GridOrders_{InternalName}", true)]

	[ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Form, "ImportFromCsvControl_{InternalName}")]
	[ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Form, "ExportToCsv_{InternalName}")]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Form, "Export_{InternalName}")]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Form, "SELDAZOSelectColumns{InternalName}")]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Form, "ColumnFilterSections_{InternalName}")]
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Form, "GridFiltersUC_{InternalName}")]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Form, "GridTotalsUC_{InternalName}")]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Form, "FreezeColumnTitlesContainer_{InternalName}")]
	[ControlDef("OverflowMenuUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Form, "OverflowMenuUC_{InternalName}")]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Form, "OrderByUC_{InternalName}")]

	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameDescription = "Name",
		InternalNameVisible = true, CaptionProperties = "InternalName", ManagesChildrenSet = true)]

	public class GridNode : Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseGridNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{
		#region Generation of HideShow Columns
		// Builds the HideShowColumns subroutine, which first makes every column visible, then
		// saves the grid configuration and hides each saved column whose ShowAttribute is False.
		// It returns null when runtime column selection is off or when
		// ShouldGenerateRuntimeColumnSelection says there is nothing to generate.
		[BaseDesignerNodeMethodImplementer("HideShowColumns")]
		public string GenerateHideShowColumnsMethod()
		{
			if (!GetAllowRuntimeColumnSelectionValue())
				return null;

			IEnumerable<AttributeNode> attributes;
			IEnumerable<VariableNode> variables;
			IEnumerable<SDTVariableNode> sdtVariables;
			// ShouldGenerateRuntimeColumnSelection supplies the attribute, variable and SDT
			// variable columns that the loops below iterate.
			if (!ShouldGenerateRuntimeColumnSelection(out attributes, out variables, out sdtVariables))
				return null;

			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			// The root node has to be a WebFormNode, because its GridColumn and GridConfiguration
			// variable names are used in every emitted line that refers to the configuration.
			WebFormNode webForm = Instance.RootNode as WebFormNode;

			stringBuilder.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");

			// Two texts are built in the same pass over the columns. The cell text makes every
			// column visible. The title text holds one Case branch per column that hides that
			// column.
			StringBuilder stringBuilderCaseColumnTitle = new StringBuilder();
			StringBuilder stringBuilderCaseColumnCell = new StringBuilder();

			foreach (AttributeNode att in attributes)
			{
				// When AllowSelection is set, each column's IsVisible variable is kept in step
				// with the control's Visible property, both here and in the Case branches.
				stringBuilderCaseColumnCell.AppendLine(att.VarName + ".Visible = true");
				if (AllowSelection)
					stringBuilderCaseColumnCell.AppendLine("&" + att.IsVisibleVariable + " = true");

				// Attributes are matched by their bare name in AttributeName. For example, an
				// attribute Price produces the branch Case &<GridColumn>.AttributeName =!"Price".
				stringBuilderCaseColumnTitle.AppendLine("Case &" + webForm.GridColumn + ".AttributeName =!\"" + att.Name + "\"");
				stringBuilderCaseColumnTitle.AppendLine(att.VarName + ".Visible = False");

				if (AllowSelection)
					stringBuilderCaseColumnTitle.AppendLine("&" + att.IsVisibleVariable + " = false");
			}

			foreach (VariableNode variable in variables)
			{
				var varName = variable.VariableName;

				stringBuilderCaseColumnCell.AppendLine("&" + varName + ".Visible = true");
				if (AllowSelection)
					stringBuilderCaseColumnCell.AppendLine("&" + variable.IsVisibleVariable + " = true");

				// Variables are matched with an "&" prefix, so a variable Total is keyed as
				// "&Total" and cannot collide with an attribute named Total.
				stringBuilderCaseColumnTitle.AppendLine("Case &" + webForm.GridColumn + ".AttributeName =!\"&" + variable.Name + "\"");
				stringBuilderCaseColumnTitle.AppendLine("&" + varName + ".Visible = False");

				if (AllowSelection)
					stringBuilderCaseColumnTitle.AppendLine("&" + variable.IsVisibleVariable + " = false");
			}

			foreach (SDTVariableNode variable in sdtVariables)
			{
				stringBuilderCaseColumnCell.AppendLine(variable.Variable + ".Visible = true");
				if (AllowSelection)
					stringBuilderCaseColumnCell.AppendLine("&" + variable.IsVisibleSDTVariable + " = true");

				// SDT variables are keyed with an "SDT:" prefix, which keeps them apart from both
				// attributes and plain variables.
				stringBuilderCaseColumnTitle.AppendLine("Case &" + webForm.GridColumn + ".AttributeName =!\"SDT:" + variable.Name + "\"");
				stringBuilderCaseColumnTitle.AppendLine(variable.Variable + ".Visible = False");

				if (AllowSelection)
					stringBuilderCaseColumnTitle.AppendLine("&" + variable.IsVisibleSDTVariable + " = false");
			}

			// Order matters in the emitted code. Everything is made visible first, then the
			// configuration is saved, and only then is GridColumns walked to hide the columns the
			// user turned off. If the reset came last, it would undo the hiding.
			stringBuilder.Append(stringBuilderCaseColumnCell);
			stringBuilder.AppendLine("SELDAZOSaveGridConfiguration.Call(&Pgmname, !\"" + this.InternalName + "\",&" + webForm.GridConfiguration + ", false)");

			stringBuilder.AppendLine("For &" + webForm.GridColumn + " in &" + webForm.GridConfiguration + ".GridColumns");
			stringBuilder.AppendLine("If &" + webForm.GridColumn + ".ShowAttribute = False");
			stringBuilder.AppendLine("Do Case");
			// The Case branches are emitted inside the loop and the If, so only columns whose
			// ShowAttribute is False reach them.
			stringBuilder.AppendLine(stringBuilderCaseColumnTitle.ToString());
			stringBuilder.AppendLine("EndCase");
			stringBuilder.AppendLine("EndIf");
			stringBuilder.AppendLine("EndFor");

			return stringBuilder.ToString();

		}
		#endregion
		#region Generation of SelectColumns
		// Emits the SelectColumns event, which opens the column selection popup for this grid and
		// then refreshes. It does so only when runtime column selection is on, AllowSelection is
		// off, and ShouldGenerateAllowRuntimeColumnSelection agrees. Otherwise it returns null.
		[BaseDesignerNodeMethodImplementer("SelectColumns")]
		public string GenerateSelectColumnsMethod()
		{
			if (GetAllowRuntimeColumnSelectionValue() && !AllowSelection && ShouldGenerateAllowRuntimeColumnSelection())
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendLine("SELDAZOSelectColumns.Popup(&Pgmname,!\"" + this.InternalName + "\")");
				sb.AppendLine("refresh");

				return sb.ToString();
			}
			else
				return null;
		}
		#endregion Generation of SelectColumns

		#region OnLineActivate
		// Returns an empty body rather than null when AllowSelection and
		// GenerateOnLineActivateEvent are both set. The subroutine's code is therefore an empty
		// string under the same condition that makes the event below call it.
		[BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine()
		{
			if (AllowSelection && GenerateOnLineActivateEvent)
			{
				return string.Empty;
			}

			return null;
		}

		// Uses the same condition as the subroutine, so the event and its target subroutine are
		// produced together or not at all.
		[BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode()
		{
			if (AllowSelection && GenerateOnLineActivateEvent)
			{
				// The event body is a single Do statement that calls the OnLineActivateSubroutine
				// member.
				return string.Format("Do {0}", OnLineActivateSubroutine);
			}

			return null;
		}
		#endregion OnLineActivate

		// Intercepts the SwitchToGridView definition. It returns null on non-mobile targets, and
		// any other method definition falls through to the base class.
		public override string GetMethod(MethodDefAttribute method)
		{
			if (method.Name == "SwitchToGridView")
			{
				if (!IsMobile())
					return null;

				return GenerateSwitchGridViewCode();
			}

			return base.GetMethod(method);
		}

		public string GenerateSwitchGridViewCode()
		{
			// Without a GridColumnsNode child there are no columns to switch between, so nothing
			// is generated.
			GridColumnsNode columns = base.GetChildByType<GridColumnsNode>();
			if (columns == null)
				return null;

			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

			// Grid.AddSwitchGridViewCode writes the toggle code into the builder, using the
			// content view options that GetAvailableContentViewOptions reports for this grid.
			Jalnora.SELDAZO.Common.Grid.AddSwitchGridViewCode(columns, this.InternalName, Jalnora.SELDAZO.Common.Grid.GetAvailableContentViewOptions(this), stringBuilder);

			return stringBuilder.ToString();
		}
	}
}
