/*
 * Produces the code text for a grid node in a web panel designer. Each method tagged
 * BaseDesignerNodeMethodImplementer returns the body for one method declared in the class
 * attributes, and returns null when its feature is off or there is nothing to emit. The
 * column-visibility routine runs in a fixed order: load the available columns, load the saved
 * column list, show every hideable column, save, then hide each column whose saved ShowAttribute
 * is false. GetMethod routes SwitchToGridView to its own generator and leaves every other method
 * to the base class.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.NodeLocationHandlers;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Artech.Udm.Framework;

using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each definition pairs a logical name with a name template containing {InternalName}; the
	// generator methods below look up these logical names, such as HideShowColumns and
	// OnLineActivateSubroutine.
	[VariableDef("GridTotal", VariableVisibilityType_Enum.BlockInternal, "GridTotal_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.BlockInternal, "GridOrder_{InternalName}", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.BlockInternal, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.BlockInternal, "GridTotals_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.BlockInternal, "GridOrders_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.BlockInternal, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.BlockInternal, "GridColumns_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.BlockInternal, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.BlockInternal, "GridColumn_{InternalName}", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.BlockInternal, "'E_SelectColumns({InternalName})'", true), MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.BlockExternal, "'U_OnLineActivate({InternalName})'", true), MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.BlockInternal, "{InternalName}.OnLineActivate", true), MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.BlockInternal, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("OrderByUC", ControlType_Enum.Control, ControlVisibilityType_Enum.BlockInternal, "OrderByUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.BlockInternal, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.Control, ControlVisibilityType_Enum.BlockInternal, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Control, ControlVisibilityType_Enum.BlockInternal, "ColumnFilterSections_{InternalName}", false)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.BlockInternal, "ExcelFileName_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.Control, ControlVisibilityType_Enum.BlockInternal, "Export_{InternalName}", false), MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.BlockInternal, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Global, "'ToggleContentView_{InternalName}'", true), ControlDef("SelectColumns", ControlType_Enum.Control, ControlVisibilityType_Enum.BlockInternal, "K2BSelectColumns{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
		// Emits the HideShowColumns subroutine body, collecting per-column lines in two builders:
		// sb for the main flow and sf for the Case branches placed inside the final loop.
		[BaseDesignerNodeMethodImplementer("HideShowColumns")]
		public string GenerateHideShowColumnsMethod()
		{
			// Runtime column selection must be enabled, or no subroutine body is produced.
			if (!GetAllowRuntimeColumnSelectionValue())
				return null;

			System.Text.StringBuilder sb = new StringBuilder();

			// Get hideable attributes/variables and WebForm
			GetHideableColumns(out IEnumerable<AttributeNode> attrs, out IEnumerable<VariableNode> vars, out IEnumerable<SDTVariableNode> SDTs);

			// With no attribute, variable or SDT column that can be hidden, the subroutine would
			// only load and save, so null is returned.
			if (attrs.IsEmpty() && vars.IsEmpty() && SDTs.IsEmpty())
				return null;

			// The GridColumn and GridColumns variable names are looked up on this parent, so the
			// grid must sit directly under a WebFormNode.
			WebFormNode webForm = this.Parent as WebFormNode;

			// The available columns are loaded before the saved list, so the save below syncs the
			// stored list with the current program.
			sb.AppendLine("Do {0}".FormatWith(this.GetMethodNameFromType("LoadAvailableColumns")));
			sb.AppendLine("K2BLoadGridColumns.Call(&Pgmname,\"{0}\",&{1})".FormatWith(this.GetNameValue(), webForm.GetVariableNameFromType("GridColumns")));
			sb.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");

			// sf holds the Case branches, kept apart because they are emitted only after the For
			// and If lines that wrap them.
			StringBuilder sf = new StringBuilder();

			foreach (AttributeNode attr in attrs)
			{
				// Every hideable column is first set visible, so a column that was hidden before
				// but is no longer marked hidden becomes visible again.
				sb.AppendLine("{0}.Visible = true".FormatWith(attr.GetPropertyValueAsString("Name")));
				if (this.IsCustomizable())
					sb.AppendLine("&{0} = true".FormatWith(attr.GetVariableNameFromType("IsVisibleVariable")));

				// Attribute case keys are the bare name; for an attribute named CustomerId this
				// emits a Case comparing AttributeName with "CustomerId".
				sf.AppendLine("Case &{0}.AttributeName =!\"{1}\"".FormatWith(webForm.GetVariableNameFromType("GridColumn"), attr.GetPropertyValueAsString("Name")));
				sf.AppendLine("{0}.Visible = False".FormatWith(attr.GetPropertyValueAsString("Name")));
				if (this.IsCustomizable())
					sf.AppendLine("&{0} = false".FormatWith(attr.GetVariableNameFromType("IsVisibleVariable")));
			}

			foreach (VariableNode var in vars)
			{
				sb.AppendLine("&{0}.Visible = true".FormatWith(var.GetPropertyValueAsString("Name")));
				if (this.IsCustomizable())
					sb.AppendLine("&{0} = true".FormatWith(var.GetVariableNameFromType("IsVisibleVariable")));

				// Variable case keys carry a leading ampersand, so a variable named Total matches
				// the stored name "&Total".
				sf.AppendLine("Case &{0}.AttributeName =!\"&{1}\"".FormatWith(webForm.GetVariableNameFromType("GridColumn"), var.GetPropertyValueAsString("Name")));
				sf.AppendLine("&{0}.Visible = False".FormatWith(var.GetPropertyValueAsString("Name")));
				if (this.IsCustomizable())
					sf.AppendLine("&{0} = false".FormatWith(var.GetVariableNameFromType("IsVisibleVariable")));
			}

			foreach (SDTVariableNode sdt in SDTs)
			{
				// Visibility lines use the SDT node's Variable property, while the case key at the
				// Case line uses its Name property with an "SDT:" prefix.
				sb.AppendLine("{0}.Visible = true".FormatWith(sdt.GetPropertyValueAsString("Variable")));
				if (this.IsCustomizable())
					sb.AppendLine("&{0} = true".FormatWith(sdt.GetVariableNameFromType("IsVisibleSDTVariable")));

				sf.AppendLine("Case &{0}.AttributeName =!\"SDT:{1}\"".FormatWith(webForm.GetVariableNameFromType("GridColumn"), sdt.GetPropertyValueAsString("Name")));
				sf.AppendLine("{0}.Visible = False".FormatWith(sdt.GetPropertyValueAsString("Variable")));
				if (this.IsCustomizable())
					sf.AppendLine("&{0} = false".FormatWith(sdt.GetVariableNameFromType("IsVisibleSDTVariable")));
			}

			// The list is saved with false as the last argument before the loop reads each entry's
			// ShowAttribute.
			sb.AppendLine("K2BSaveGridColumns.Call(&Pgmname,\"{0}\",&{1}, false)".FormatWith(this.GetNameValue(), webForm.GetVariableNameFromType("GridColumns")));
			sb.AppendLine("For &{0} in &{1}".FormatWith(webForm.GetVariableNameFromType("GridColumn"), webForm.GetVariableNameFromType("GridColumns")));
			sb.AppendLine("If &{0}.ShowAttribute = False".FormatWith(webForm.GetVariableNameFromType("GridColumn")));
			sb.AppendLine("Do Case");
			// If sf is empty the emitted Do Case has no branches, but the early return above makes
			// this impossible.
			sb.AppendLine(sf.ToString());
			sb.AppendLine("EndCase");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");

			return sb.ToString();
		}

		// Emits the SelectColumns event body, which opens the column selection popup for this grid
		// and then refreshes.
		[BaseDesignerNodeMethodImplementer("SelectColumns")]
		public string GenerateSelectColumnsMethod()
		{
			if (!GetAllowRuntimeColumnSelectionValue())
				return null;

			// Customizable grids get no SelectColumns body, even when runtime column selection is
			// allowed.
			if (this.IsCustomizable())
				return null;

			StringBuilder sb = new StringBuilder();

			// Get selectable attributes/variables
			GetHideableColumns(out IEnumerable<AttributeNode> attrs, out IEnumerable<VariableNode> vars, out IEnumerable<SDTVariableNode> SDTs);

			if (attrs.IsEmpty() && vars.IsEmpty() && SDTs.IsEmpty())
				return null;

			// Literal newline characters are used here rather than AppendLine.
			sb.AppendFormat("K2BSelectColumns.Popup(&Pgmname,\"{0}\")\n", this.GetNameValue());
			sb.AppendFormat("refresh\n");
			return sb.ToString();
		}

		// Returns an empty body when both flags are set and null otherwise, under the same
		// condition the OnLineActivate event uses.
		[BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine()
		{
			if (this.AllowSelection && this.GenerateOnLineActivateEvent)
			{
				return string.Empty;
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode()
		{
			// The event body only calls the subroutine, so both are produced under the same
			// condition.
			if (this.AllowSelection && this.GenerateOnLineActivateEvent)
			{
				return "Do {0}".FormatWith(this.GetMethodNameFromType("OnLineActivateSubroutine"));

			}
			return null;
		}

		// Only SwitchToGridView is handled here; it yields null unless the grid has content
		// switching.
		public override string GetMethod(MethodDefAttribute method)
		{
			if (method.Name == "SwitchToGridView")
			{
				if (!this.HasGridContentSwitching())
				{
					return null;
				}

				return this.GenerateSwitchGridViewCode();
			}
			return base.GetMethod(method);
		}

		// Builds the view-switching code from the grid's GridColumnsNode child, or returns null
		// when there is no such child.
		public string GenerateSwitchGridViewCode()
		{
			GridColumnsNode columns = this.GetChildByType<GridColumnsNode>();

			if (columns == null)
			{
				return null;
			}
			StringBuilder methodString = new StringBuilder();

			// The helper writes into methodString, using the grid name and the content view
			// options this grid allows.
			Grid.AddSwitchGridViewCode(columns, this.GetNameValue(), Grid.GetAvailableContentViewOptions(this), methodString);

			return methodString.ToString();
		}
	}
}
