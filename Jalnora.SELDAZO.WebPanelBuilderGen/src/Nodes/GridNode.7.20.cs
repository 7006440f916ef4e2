/*
 * Generates the source text for a grid control on a web form and tells the surrounding generator
 * which controls, events, subroutines and variables the grid needs. The class attributes declare
 * those members by name template. The methods append generated lines to a shared StringBuilder for
 * the grid's save-settings and load steps, and the properties collect the grid's column children
 * by selection path. Several of these methods take their variable names from the form's root
 * WebFormNode, so they expect the grid to sit inside such a form. AppendSpecificSaveSettingsCode
 * relies on ShouldGenerateRuntimeColumnSelection to decide which columns can be hidden at run
 * time.
 */
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

	// Each name template embeds {InternalName}, the name the node definition makes visible, so two
	// grids on one form get distinct controls, events and variables.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[ControlDef("SelectColumns", ControlType_Enum.Button, ControlVisibilityType_Enum.All, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Button, ControlVisibilityType_Enum.All, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Button, ControlVisibilityType_Enum.All, "ImportFromCsvControl_{InternalName}", false)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Events, MethodVisibilityType_Enum.DependantControl, "'ImportFromCsv_{InternalName}'", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Button, ControlVisibilityType_Enum.All, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Button, ControlVisibilityType_Enum.All, "Export_{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Button, ControlVisibilityType_Enum.All, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Button, ControlVisibilityType_Enum.All, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Button, ControlVisibilityType_Enum.All, "FreezeColumnTitlesContainer_{InternalName}", false)]

	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutines, MethodVisibilityType_Enum.DependantControl, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutines, MethodVisibilityType_Enum.DependantControl, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutines, MethodVisibilityType_Enum.Other, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Events, MethodVisibilityType_Enum.DependantControl, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutines, MethodVisibilityType_Enum.DependantControl, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Events, MethodVisibilityType_Enum.DependantControl, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Events, MethodVisibilityType_Enum.DependantControl, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Events, MethodVisibilityType_Enum.DependantControl, "'Export_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Events, MethodVisibilityType_Enum.DependantControl, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Events, MethodVisibilityType_Enum.Hidden, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Events, MethodVisibilityType_Enum.DependantControl, "'E_SelectColumns({InternalName})'", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.DependantControl, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.DependantControl, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.DependantControl, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.DependantControl, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.DependantControl, "GridOrder_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.DependantControl, "GridMetadata_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.DependantControl, "GridOrders_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.DependantControl, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.DependantControl, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.DependantControl, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.DependantControl, "ExcelErr_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			// The base class appends its settings code first, so the grid-specific lines below
			// always follow the shared ones.
			base.AppendSpecificSaveSettingsCode(sb);

			if (ShouldGenerateGridConfiguration())
			{
				// GridConfiguration and GridColumn are form-level variables, so their names come
				// from the form's root node rather than from this grid.
				WebFormNode webForm = FormDesignerPart.RootElement as WebFormNode;

				if (ShouldGenerateAllowRuntimeColumnSelection())
				{
					// When runtime column selection is on, the generated code runs the
					// available-columns subroutine before it loads the saved configuration.
					sb.AppendLineWithAddedIndentation("Do " + UIMetadataName("LoadAvailableColumns"));
				}

				// The generated call loads the stored configuration into the form's
				// GridConfiguration variable, keyed by the program name and this grid's Name as a
				// literal.
				sb.AppendLineWithAddedIndentation("K2BLoadGridConfiguration.Call(&Pgmname, !\"" + Name + "\", &" + webForm.GetVariableName("GridConfiguration") + ")");

				// Because of the short-circuit, the column scan runs only when runtime column
				// selection is enabled, and the three out sequences are read only inside this
				// branch.
				if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars))
				{
					string gridColumn = webForm.GetVariableName("GridColumn");

					// The generated loop visits each stored column and, through one Case per
					// hideable column, copies that column's current visibility variable into
					// ShowAttribute before the configuration is saved.
					sb.AppendLineWithAddedIndentation("For &" + gridColumn + " In &" + webForm.GetVariableName("GridConfiguration") + ".GridColumns");
					sb.AppendLineWithAddedIndentation($"\tDo Case");

					foreach (AttributeNode att in hideableAtts)
					{
						// Attribute columns are matched by their bare name, so an attribute
						// CustomerName produces Case &GridColumn.AttributeName = !"CustomerName",
						// with whatever name the form gives GridColumn.
						sb.AppendLineWithAddedIndentation($"\tCase &{gridColumn}.AttributeName = !\"{att.Name}\"");
						sb.AppendLineWithAddedIndentation($"\t\t&{gridColumn}.ShowAttribute = &{att.GetVariableName("IsVisibleVariable")}");
					}

					foreach (VariableNode var in hideableVars)
					{
						// Variable columns are matched with a leading "&", so a variable Total
						// gives !"&Total" and cannot collide with an attribute of the same name.
						sb.AppendLineWithAddedIndentation($"\tCase &{gridColumn}.AttributeName = !\"&{var.Name}\"");
						sb.AppendLineWithAddedIndentation($"\t\t&{gridColumn}.ShowAttribute = &{var.GetVariableName("IsVisibleVariable")}");
					}

					foreach (SDTVariableNode var in hideableSDTVars)
					{
						// SDT columns carry an "SDT:" prefix and take their visibility from
						// IsVisibleSDTVariable instead of IsVisibleVariable.
						sb.AppendLineWithAddedIndentation($"\tCase &{gridColumn}.AttributeName = !\"SDT:{var.Name}\"");
						sb.AppendLineWithAddedIndentation($"\t\t&{gridColumn}.ShowAttribute = &{var.GetVariableName("IsVisibleSDTVariable")}");
					}

					sb.AppendLineWithAddedIndentation("\t\tEndCase");
					sb.AppendLineWithAddedIndentation("EndFor");
				}

				// The freeze setting is copied into the configuration only in EveryRenderPage
				// mode; in any other mode the saved configuration keeps whatever value it already
				// held.
				if (FreezeColumnTitles == FreezeColumnTitlesEnum.EveryRenderPage)
					sb.AppendLineWithAddedIndentation("&" + webForm.GetVariableName("GridConfiguration") + ".FreezeColumnTitles = &" + GetVariableName("FreezeColumnTitles"));

				// The save call uses the same program-name and grid-name key as the load call
				// above, so the two address the same stored configuration.
				sb.AppendLineWithAddedIndentation("K2BSaveGridConfiguration.Call(&Pgmname, !\"" + Name + "\",&" + webForm.GetVariableName("GridConfiguration") + ", True)");
			}

			// The selected order is copied only when both the order-by user control and its UI are
			// generated.
			if (ShouldGenerateOrderByUserControl())
			{
				if (ShouldGenerateOrderByUI())
				{
					sb.AppendLineWithAddedIndentation("&" + GetVariableName("SelectedOrderBy") + " = &" + GetVariableName("GridSettingsOrderedBy"));
				}
			}
		}

		// Filters the children of the grid's Columns node down to visible columns whose
		// CanRuntimeHide holds, and returns true if any of the three kinds is non-empty. Variables
		// flagged IsSDT are left out of hideableVars, which stops an SDT variable from getting a
		// second Case branch in the save code. The Where sequences are lazy, so the filter runs
		// again each time a caller enumerates them.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			hideableAtts = GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().Where(att => att.IsVisible && att.CanRuntimeHide());
			hideableVars = GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().Where(var => var.IsVisible && !var.IsSDT && var.CanRuntimeHide());
			hideableSDTVars = GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where(var => var.IsVisible && var.CanRuntimeHide());
			// The checks run in order and stop at the first non-empty kind, so the later sequences
			// are not enumerated here when an earlier one has items.
			if (!hideableAtts.IsEmpty())
				return true;
			if (!hideableVars.IsEmpty())
				return true;
			return !hideableSDTVars.IsEmpty();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void LoadComboActions(StringBuilder sb)
		{
			// Each action group under Columns writes its own Load-event initialization. The output
			// goes through plain AppendLine, so this code gets no added indentation.
			foreach (IInitialize actionInCombo in SelectElements("Columns/ActionGroup"))
			{
				sb.AppendLine(actionInCombo.Initialize(string.Empty, Event_Type.Load, null, null));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			// The method is an iterator, so the selection runs only when the caller enumerates the
			// result.
			foreach (VariableNode variable in SelectElements("Columns/SDTVariable"))
			{
				yield return variable;
			}
		}

		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Each get builds a new collection, so adding to or removing from the result does
				// not change the grid's columns.
				BaseCollection<IGridVariableNode> variables = new BaseCollection<IGridVariableNode>();
				foreach (VariableNode variable in SelectElements("Columns/Variable"))
				{
					variables.Add(variable);
				}
				return variables;
			}
		}

		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The collection is rebuilt from the Columns/SDTVariable elements on every read.
				BaseCollection<IGridSDTVariableNode> variables = new BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode variable in SelectElements("Columns/SDTVariable"))
				{
					variables.Add(variable);
				}
				return variables;
			}
		}

		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The collection is rebuilt from the Columns/Attribute elements on every read, in
				// selection order.
				BaseCollection<IGridAttributeNode> attributes = new BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode attribute in SelectElements("Columns/Attribute"))
				{
					attributes.Add(attribute);
				}
				return attributes;
			}
		}

		internal override BaseCollection<IInitialize> InGridActions
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseCollection<IInitialize> ret = new BaseCollection<IInitialize>();

				// With FelixWebFormGenerator, action groups are returned whole next to direct
				// actions. With any other generator, the actions inside groups are flattened into
				// the same list.
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.FelixWebFormGenerator)
					ret.AddRange(SelectElements("Columns/Action | Columns/ActionGroup/Action").Cast<IInitialize>());
				else
					ret.AddRange(SelectElements("Columns/Action | Columns/ActionGroup").Cast<IInitialize>());
				return ret;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override bool HandlesOrderSelectionInGrid()
		{
			// The grid always reports that it handles order selection itself.
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			GridColumnsNode columnsNode = GetChildByType<GridColumnsNode>();

			// A grid with neither conditional row classes nor conditional cell classes adds
			// nothing to the load code.
			if (!(HasConditionalRowOrCellClasses(columnsNode)))
				return;

			if (HasConditionalRowClasses())
			{
				// The emitted Do Case gets one Case per conditional row class plus an Otherwise
				// branch. With two conditional classes, for example, the helper is called three
				// times, once with each class name and once with null.
				sb.AppendLineWithAddedIndentation("Do Case");
				foreach (ConditionalThemeClass confClass in ConditionalRowClasses.ConditionalClasses)
				{
					sb.AppendLineWithAddedIndentation("Case " + confClass.ConditionalName);
					AppendChildConditionalClassCodeForRowClass(sb, confClass.ClassName);
				}
				sb.AppendLineWithAddedIndentation("Otherwise");
				AppendChildConditionalClassCodeForRowClass(sb, null);
				sb.AppendLineWithAddedIndentation("EndCase");
			}
			else
			{
				// Without row classes the helper is still called once with null, so conditional
				// cell classes are emitted when only those exist.
				AppendChildConditionalClassCodeForRowClass(sb, null);
			}
		}

	}
}
