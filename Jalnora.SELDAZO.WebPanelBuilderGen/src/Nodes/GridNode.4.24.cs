/*
 * Builds generated source text that applies a saved grid configuration and runtime column choices
 * for one grid on a web form. ApplyGridConfiguration emits the main routine as a fixed sequence:
 * optionally call the LoadAvailableColumns subroutine, then call K2BLoadGridConfiguration, then
 * optionally call the freeze-titles and hide/show-columns subroutines.
 * GenerateLoadAvailableColumns and ApplyFreezeColumnTitles produce the bodies of two of those
 * subroutines. All three read shared variable names from the parent form node through GetProperty,
 * chiefly the GridConfiguration variable. Each returns null when its feature is off, so no text is
 * emitted for it.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing.Design;
	using System.Text;
	using Artech.Architecture.Common.Objects;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.NodeDesigners;
	using Jalnora.SELDAZO.ObjectDesigner.Framework.Nodes;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using LanviRa.Resources;

	// Each attribute's name template contains {InternalName}, which is replaced by the grid's
	// name, so several grids on one form get distinct members; a grid named Orders would get
	// variable GridTotal_Orders and event Export_Orders.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Export_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Protected, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Protected, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Protected, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Protected, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Protected, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Protected, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Protected, "GridOrders_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Protected, "GridTotals_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.ClassStyle, ControlVisibilityType_Enum.Protected, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.ClassStyle, ControlVisibilityType_Enum.Protected, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.ClassStyle, ControlVisibilityType_Enum.Protected, "ExportToCsv_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.ClassStyle, ControlVisibilityType_Enum.Protected, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.ClassStyle, ControlVisibilityType_Enum.Protected, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.ClassStyle, ControlVisibilityType_Enum.Protected, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.ClassStyle, ControlVisibilityType_Enum.Protected, "OverflowMenuUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.ClassStyle, ControlVisibilityType_Enum.Protected, "OrderByUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.ClassStyle, ControlVisibilityType_Enum.Protected, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.ClassStyle, ControlVisibilityType_Enum.Protected, "Export_{InternalName}", false)]
	[SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", Justification = "In Artech world Presentation dispose is not required")]
	[SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly", Justification = "In Artech world Presentation dispose is not required")]
	public partial class GridNode : BaseGridNode,
	IVariablesGenerator,
	IGrid,
		IStandardActionsSecurity,
		IGenerateObject
	{
		#region IGenerateObject Members
		// Emits the body of the LoadAvailableColumns subroutine, which fills a column list and
		// stores it on the configuration variable; returns null unless runtime column selection is
		// enabled and ShouldGenerateRuntimeColumnSelection agrees.
		[BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
		public String GenerateLoadAvailableColumns()
		{
			IEnumerable<AttributeNode> attributeCollection; 
			IEnumerable<VariableNode> variableCollection; 
			IEnumerable<SDTVariableNode> sdtVariableCollection;
			// Because && short-circuits, the out collections are only assigned when the first
			// check passes, and they are read only inside this branch.
			if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out attributeCollection, out variableCollection, out sdtVariableCollection))
			{
				StringBuilder stringBuilder = new StringBuilder();
				// Variable names such as GridColumns and GridConfiguration are looked up on the
				// parent form node, so the code requires Parent to be a WebFormNode.
				WebFormNode webformNode = Parent as WebFormNode;  

				// The list is re-created first, so each run of the subroutine starts from an empty
				// list instead of adding to the columns of an earlier run.
				stringBuilder.AppendLine("&" + webformNode.GetProperty("GridColumns") + " = new()");

				// Attributes are added first, then plain variables, then SDT variables; this loop
				// order fixes the order of the columns in the emitted list.
				foreach (var attributeNode in attributeCollection)
				{
					// A fresh column object per entry means each Add receives its own instance
					// rather than one object overwritten on every pass.
					stringBuilder.AppendLine("&" + webformNode.GetProperty("GridColumn") + " = new()");
					// Attribute columns store the bare name, for example !"CustomerName", with no
					// prefix.
					stringBuilder.AppendLine("&" + webformNode.GetProperty("GridColumn") + ".AttributeName = !\"" + attributeNode.Name + "\"");
					// The title passes through StringToStringLiteral so that it is emitted as a
					// string literal in the generated code.
					stringBuilder.AppendLine("&" + webformNode.GetProperty("GridColumn") + ".ColumnTitle = " + GeneratorUtil.StringToStringLiteral(GetColumnTitleValue(attributeNode)));
					stringBuilder.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webformNode.GetProperty("GridColumn"), GetAllowRuntimeColumnSelectionValue(attributeNode)));
					stringBuilder.AppendLine("&" + webformNode.GetProperty("GridColumns") + ".Add(&" + webformNode.GetProperty("GridColumn") + ")");
				}

				foreach (var variableNode in variableCollection)
				{
					stringBuilder.AppendLine("&" + webformNode.GetProperty("GridColumn") + " = new()");
					// Variable columns are prefixed with "&", so a variable Total becomes
					// !"&Total" and cannot clash with an attribute of the same name in the shared
					// AttributeName field.
					stringBuilder.AppendLine("&" + webformNode.GetProperty("GridColumn") + ".AttributeName = !\"&" + variableNode.Name + "\"");
					stringBuilder.AppendLine("&" + webformNode.GetProperty("GridColumn") + ".ColumnTitle = " + GeneratorUtil.StringToStringLiteral(GetColumnTitleValue(variableNode)));
					stringBuilder.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webformNode.GetProperty("GridColumn"), GetAllowRuntimeColumnSelectionValue(variableNode)));
					stringBuilder.AppendLine("&" + webformNode.GetProperty("GridColumns") + ".Add(&" + webformNode.GetProperty("GridColumn") + ")");
				}

				// SDT variable columns use the "SDT:" prefix, the third form that distinguishes
				// column sources within AttributeName.
				foreach (var sdtVariableNode in sdtVariableCollection)
				{
					stringBuilder.AppendLine("&" + webformNode.GetProperty("GridColumn") + " = new()");
					stringBuilder.AppendLine("&" + webformNode.GetProperty("GridColumn") + ".AttributeName = !\"SDT:" + sdtVariableNode.Name + "\"");
					stringBuilder.AppendLine("&" + webformNode.GetProperty("GridColumn") + ".ColumnTitle = " + GeneratorUtil.StringToStringLiteral(GetColumnTitleValue(sdtVariableNode)));
					stringBuilder.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webformNode.GetProperty("GridColumn"), GetAllowRuntimeColumnSelectionValue(sdtVariableNode)));
					stringBuilder.AppendLine("&" + webformNode.GetProperty("GridColumns") + ".Add(&" + webformNode.GetProperty("GridColumn") + ")");
				}

				// The list is assigned only after all three loops have finished, so the
				// configuration receives the complete column set in one step.
				stringBuilder.AppendLine("&" + webformNode.GetProperty("GridConfiguration") + ".GridColumns = &" + webformNode.GetProperty("GridColumns"));
				return stringBuilder.ToString();
			}
			return null;
		}

		// Emits the body of the ApplyFreezeColumnTitles subroutine when FreezedTitles is set, and
		// null otherwise.
		[BaseDesignerNodeMethodImplementer("ApplyFreezeColumnTitles")]
		public string ApplyFreezeColumnTitles()
		{
			if (FreezedTitles)
			{
				StringBuilder stringBuilder = new StringBuilder();
				WebFormNode webFormNode = Parent as WebFormNode;
				// The grid's own FreezeColumnTitles variable is taken from this node's
				// GetProperty, while the configuration variable comes from the form node; the flag
				// is copied from the configuration into the grid's variable.
				stringBuilder.AppendLine("&" + GetProperty("FreezeColumnTitles") + " = &" + webFormNode.GetProperty("GridConfiguration") + ".FreezeColumnTitles");
				// AddFreezeColumnTitlesClass appends further lines to the same builder, using the
				// flag variable and the ClassCollection variable names.
				GeneratorUtil.AddFreezeColumnTitlesClass(stringBuilder, GetProperty("FreezeColumnTitles"), GetProperty("ClassCollection"));
				return stringBuilder.ToString();
            }

			return null;
}

		// Emits the main configuration routine, or null when ShouldGenerateGridConfiguration is
		// false; each optional step appears only under its own condition.
		[BaseDesignerNodeMethodImplementer("ApplyGridConfiguration")]
		public String ApplyGridConfiguration()
		{
			if (!ShouldGenerateGridConfiguration())
			{
				return null;
			}

			WebFormNode webformNode = Parent as WebFormNode;
			StringBuilder stringBuilder = new StringBuilder();
			if (ShouldGenerateAllowRuntimeColumnSelection())
			{
				// Columns are loaded before the K2BLoadGridConfiguration call, so GridColumns is
				// already set on the configuration variable that the call receives.
				stringBuilder.AppendLine("Do " + this.GetSubroutineName("LoadAvailableColumns"));
			}

			// The grid's InternalName is passed as a literal; for a grid Grid1 the line reads
			// K2BLoadGridConfiguration.Call(&Pgmname,!"Grid1",&<configuration variable>).
			stringBuilder.AppendLine("K2BLoadGridConfiguration.Call(&Pgmname,!\"" + InternalName + "\",&" + webformNode.GetProperty("GridConfiguration") + ")");

			// This comes after the load call because ApplyFreezeColumnTitles reads
			// FreezeColumnTitles from the configuration, which must reflect that call first.
			if (FreezedTitles)
			{
				stringBuilder.AppendLine("Do " + this.GetSubroutineName("ApplyFreezeColumnTitles"));
			}

			if (ShouldGenerateAllowRuntimeColumnSelection())
			{
				// HideShowColumns is emitted last, after both the column list and the load call,
				// under the same check that added the LoadAvailableColumns call.
				stringBuilder.AppendLine("Do " + this.GetSubroutineName("HideShowColumns"));
			}
			return stringBuilder.ToString();
		}
	}
	#endregion
}
