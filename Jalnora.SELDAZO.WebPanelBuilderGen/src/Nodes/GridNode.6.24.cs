/*
 * Generates the source text for a grid on a web form and declares, through attributes, the
 * variables, controls and methods that the grid exposes. When settings are saved, the emitted code
 * loads the stored grid configuration, copies each hideable column's visibility flag and the
 * freeze-titles choice into it, and saves it again. It also emits an order-by assignment when that
 * UI is generated. Several members read the Columns child with path queries to collect attributes,
 * variables, SDT variables and actions. Load code picks row classes from the grid's conditional
 * row classes.
 */
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The name templates embed {InternalName}, so each grid on a form gets its own variable,
	// control and method names.
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Public, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Public, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.FunctioningControl, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.FunctioningControl, ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.FunctioningControl, ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.FunctioningControl, ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.FunctioningControl, ControlVisibilityType_Enum.Public, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.FunctioningControl, ControlVisibilityType_Enum.Public, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.FunctioningControl, ControlVisibilityType_Enum.Public, "OverflowMenuUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.FunctioningControl, ControlVisibilityType_Enum.Public, "OrderByUC_{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription="Name", CaptionProperties="InternalName", ManagesChildrenSet = true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Instance, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Instance, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Instance, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Public, "GridTotals_{InternalName}", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Instance, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.FunctioningControl, ControlVisibilityType_Enum.Public, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.FunctioningControl, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{
		// Placeholder {0} takes the form's GridConfiguration variable name and {1} takes
		// GridContainerGuid, matching the argument order of every string.Format call below.
		const string GRIDCONFIGURATION_PARAM = "{0}";
		const string GRIDCONTAINER_GUID_PARAM = "{1}";
		// Built by concatenation. With arguments ("Cfg", "abc") this gives
		// K2BLoadGridConfiguration.Call(&Pgmname, !"abc", &Cfg); the save call adds a trailing
		// True.
		const string FORMAT_LOADGRIDCONFIGURATION_CALL = @"K2BLoadGridConfiguration.Call(&Pgmname, !""" + GRIDCONTAINER_GUID_PARAM + @""", &" + GRIDCONFIGURATION_PARAM + @")";
		const string FORMAT_SAVEGRIDCONFIGURATION_CALL = @"K2BSaveGridConfiguration.Call(&Pgmname, !""" + GRIDCONTAINER_GUID_PARAM + @""",&" + GRIDCONFIGURATION_PARAM + @", True)";

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			// Runs the base class's save code first, so the grid-specific lines come after it.
			base.AppendSpecificSaveSettingsCode(sb);
			if (ShouldGenerateGridConfiguration())
			{
				// The GridConfiguration variable is named by the form, not by the grid.
				WebFormNode webform = this.FormDesignerPart.RootElement as WebFormNode;
				if (ShouldGenerateAllowRuntimeColumnSelection())
					sb.AppendLine("Do " + GetMethodName("LoadAvailableColumns"));
				sb.AppendLine(string.Format(FORMAT_LOADGRIDCONFIGURATION_CALL, webform.GetVariableName("GridConfiguration"), GridContainerGuid));

				IEnumerable<AttributeNode> hideableAtts;
				IEnumerable<VariableNode> hideableVars;
				IEnumerable<SDTVariableNode> hideableSDTVars;
				// The && short-circuits, so the out sequences are filled only when runtime
				// selection is allowed, and they are read only inside this block.
				if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out hideableAtts, out hideableVars, out hideableSDTVars))
				{
					string gridColumn = webform.GetVariableName("GridColumn");
					// Emits a loop over the loaded configuration's GridColumns, so each stored
					// column is matched against the Case branches below.
					sb.AppendLine(string.Format("For &{0} In &{1}", gridColumn, webform.GetVariableName("GridConfiguration") + ".GridColumns"));
					sb.AppendLine("\tDo Case");
					foreach (AttributeNode att in hideableAtts)
					{
						// Attributes are matched by bare name. Variables get a leading "&" and SDT
						// variables get an "SDT:" prefix. For example, a variable named Total is
						// matched as !"&Total".
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"{0}\"", att.Name, gridColumn));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", att.GetVariableName("IsVisibleVariable"), gridColumn));
					}
					foreach (VariableNode var in hideableVars)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"&{0}\"", var.Name, gridColumn));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetVariableName("IsVisibleVariable"), gridColumn));
					}
					foreach (SDTVariableNode sdtVar in hideableSDTVars)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", sdtVar.Name, gridColumn));
						// SDT variables read IsVisibleSDTVariable, while attributes and plain
						// variables read IsVisibleVariable.
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", sdtVar.GetVariableName("IsVisibleSDTVariable"), gridColumn));
					}
					sb.AppendLine("\t\tEndCase");
					sb.AppendLine("EndFor");
				}

				// The freeze flag is copied into the configuration only in RuntimeSelection mode.
				// Otherwise the stored value is left as loaded.
				if (this.FreezeColumnTitles == FreezeColumnTitlesEnum.RuntimeSelection)
					sb.AppendLine("&" + webform.GetVariableName("GridConfiguration") + ".FreezeColumnTitles = &" + GetVariableName("FreezeColumnTitles"));
				// Saving comes after every change to the configuration, so the visibility and
				// freeze values are persisted together.
				sb.AppendLine(string.Format(FORMAT_SAVEGRIDCONFIGURATION_CALL, webform.GetVariableName("GridConfiguration"), GridContainerGuid));
			}
			// Both conditions must hold before GridSettingsOrderedBy is copied into
			// SelectedOrderBy.
			if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
				sb.AppendLine("&" + GetVariableName("SelectedOrderBy") + " = &" + GetVariableName("GridSettingsOrderedBy"));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			// generate this code only if we have at least on hideable column
			hideableVars = GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().Where(var => var != SelectedAttribute && !IsRunTimeAttribute(var) && ShouldGenerateColumn(var));
			// These Where queries are deferred. Each enumeration, here and in the caller's loops,
			// runs the filter again over the current children. Attributes exclude only
			// SelectedAttribute, while variables also exclude runtime attributes.
			hideableAtts = GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().Where(att => att != SelectedAttribute && ShouldGenerateColumn(att));
			// SDT variables are compared against SelectedVar rather than SelectedAttribute.
			hideableSDTVars = GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where(var => var != SelectedVar && ShouldGenerateColumn(var));
			// True when any one of the three sequences has an element, so a single hideable column
			// of any kind is enough.
			return (!hideableAtts.IsEmpty() || !hideableVars.IsEmpty() || !hideableSDTVars.IsEmpty());
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override void LoadComboActions(StringBuilder sb)
		{
			// Each ActionGroup directly under Columns is initialized for the Load event with an
			// empty string and null arguments, and its result is added as one line.
			foreach (IInitialize parentAction in SelectElements("Columns/ActionGroup"))
				sb.AppendLine(parentAction.Initialize(string.Empty, Event_Type.Load, null, null));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			// Re-exposes the SDT column variables through the base interface. An item that does
			// not implement IGridVariableNode comes out as null.
			foreach (IGridSDTVariableNode gridSDTVariable in GridSDTVariables)
				yield return gridSDTVariable as IGridVariableNode;
		}

		internal override Jalnora.Common.Collections.BaseCollection<IGridVariableNode> GridVariables
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// A new collection is built on every get, so callers never share or mutate a
				// cached list.
				Jalnora.Common.Collections.BaseCollection<IGridVariableNode> columnVariables = new Jalnora.Common.Collections.BaseCollection<IGridVariableNode>();
				foreach (VariableNode var in SelectElements("Columns/Variable"))
					columnVariables.Add(var as IGridVariableNode);
				return columnVariables;
			}
		}

		internal override Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode> columnVariables = new Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode var in SelectElements("Columns/SDTVariable"))
					columnVariables.Add(var as IGridSDTVariableNode);
				return columnVariables;
			}
		}

		internal override Jalnora.Common.Collections.BaseCollection<IGridAttributeNode> GridAttributes
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				Jalnora.Common.Collections.BaseCollection<IGridAttributeNode> columnVariables = new Jalnora.Common.Collections.BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode att in SelectElements("Columns/Attribute"))
					columnVariables.Add(att as IGridAttributeNode);
				return columnVariables;
			}
		}

		internal override Jalnora.Common.Collections.BaseCollection<IInitialize> InGridActions
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				Jalnora.Common.Collections.BaseCollection<IInitialize> columnVariables = new Jalnora.Common.Collections.BaseCollection<IInitialize>();
				// The default generator takes whole ActionGroup nodes. Any other generator takes
				// the Action nodes inside the groups, so the groups are flattened into their
				// actions.
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default)
					columnVariables.AddRange(SelectElements("Columns/Action | Columns/ActionGroup").Cast<IInitialize>());
				else
					columnVariables.AddRange(SelectElements("Columns/Action | Columns/ActionGroup/Action").Cast<IInitialize>());
				return columnVariables;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override bool HandlesOrderSelectionInGrid()
		{
			// This grid always handles order selection itself.
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			GridColumnsNode DataGrid = GetChildByType<GridColumnsNode>();
			// Nothing is emitted unless the columns node or the grid has conditional row or cell
			// classes.
			if (HasConditionalRowOrCellClasses(DataGrid))
			{
				// With conditions A and B this emits Do Case, then Case A and Case B, each with
				// its class, then Otherwise with a null class, then EndCase. Order follows
				// ConditionalClasses, so the first matching condition wins.
				if (this.HasConditionalRowClasses())
				{
					sb.AppendLine("Do Case");
					foreach (ConditionalThemeClass conditionalClass in this.ConditionalRowClasses.ConditionalClasses)
					{
						sb.AppendLine("Case " + conditionalClass.Condition);
						AppendChildConditionalClassCodeForRowClass(sb, conditionalClass.ClassName);
					}
					sb.AppendLine("Otherwise");
					AppendChildConditionalClassCodeForRowClass(sb, null);
					sb.AppendLine("EndCase");
				}
				else
				{
					// Only cell classes exist here, so the child code is emitted once with no row
					// class and without a Case wrapper.
					AppendChildConditionalClassCodeForRowClass(sb, null);
				}
			}
		}
	}
}
