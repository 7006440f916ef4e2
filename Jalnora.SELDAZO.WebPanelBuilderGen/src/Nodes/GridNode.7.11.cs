/*
 * Describes a grid element of a web panel design and writes this grid's share of the generated
 * event source into a StringBuilder. The class attributes declare the controls, variables, events
 * and subroutines generated for the grid, with names built from its InternalName. The overrides
 * below gather the column children (attributes, variables, SDT variables, actions) by path under
 * Columns. AppendSpecificSaveSettingsCode emits code that loads the stored grid configuration,
 * rewrites column visibility and the freeze flag, and saves it back, using the hideable columns
 * that ShouldGenerateRuntimeColumnSelection supplies. AppendSpecificLoadCode emits row class
 * selection only when conditional classes exist.
 */
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using KnowledgeBase;
using Artech.Genexus.Common.Parts.Variables;
using Jalnora.SELDAZO.WebPanelBuilderGen.Action;
using Jalnora.SELDAZO.WebPanelBuilderGen.Data;
using Artech.Genexus.Common.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common;
using LanviRa;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.LegacyDetails;
using Artech.Common.Helpers;
using System;
using Artech.Common.Extensions;
using Jalnora.SELDAZO.Common.Structures;
using System.Diagnostics.CodeAnalysis;
using Artech.Common.Util.Diagnostics;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.Util.ObjectDesigner;
using System.Windows.Forms;
using Artech.Genexus.Common.Helpers.KBHelpers;
using Jalnora.SELDAZO.Common.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each name template carries {InternalName}, so every grid in a panel gets its own names; a
	// grid named Orders, for example, gives Export_Orders. OrderByUC and ExtendedGridUC share one
	// template, so both name the same control, and the OrderByUCClick and ColumnOrderChanged
	// events below are bound to that control's events.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), CaptionProperties = "InternalName", ManagesChildrenSet = true, InternalNameDescription = "Name", InternalNameVisible = true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.DesignControl, ControlVisibilityType_Enum.GenerateAndInstantiate, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.DesignControl, ControlVisibilityType_Enum.GenerateAndInstantiate, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.DesignControl, ControlVisibilityType_Enum.GenerateAndInstantiate, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.DesignControl, ControlVisibilityType_Enum.GenerateAndInstantiate, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.DesignControl, ControlVisibilityType_Enum.GenerateAndInstantiate, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.DesignControl, ControlVisibilityType_Enum.GenerateAndInstantiate, "Export_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.DesignControl, ControlVisibilityType_Enum.GenerateAndInstantiate, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.DesignControl, ControlVisibilityType_Enum.GenerateAndInstantiate, "ImportFromCsvControl_{InternalName}", false)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.GenerateAndInstantiate, "GridOrders_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.GenerateAndInstantiate, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.GenerateAndInstantiate, "GridMetadata_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.GenerateAndInstantiate, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.GenerateAndInstantiate, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.GenerateAndInstantiate, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.GenerateAndInstantiate, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.GenerateAndInstantiate, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.GenerateAndInstantiate, "GridOrder_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.GenerateAndInstantiate, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.GenerateAndInstantiate, "ExcelErr_{InternalName}", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.GenerateAndInstantiate, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.GenerateAndInstantiate, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.GenerateDontCall, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.GenerateAndInstantiate, "'Export_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.GenerateAndInstantiate, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.GenerateAndInstantiate, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.GenerateAndInstantiate, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.GenerateDontInvoke, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.GenerateAndInstantiate, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.GenerateAndInstantiate, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.GenerateAndInstantiate, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.GenerateAndInstantiate, "'E_HideShowColumns({InternalName})'", true)]
	public class GridNode : BaseGridNode, IGrid, IStandardActionsSecurity, IVariablesGenerator
	{
		#region Code Generation

		// Emits the grid-specific save-settings lines after the base lines. The configuration
		// block loads the stored configuration keyed by &Pgmname and the grid name, updates it,
		// and saves it. The SelectedOrderBy assignment at the end is decided on its own, outside
		// that block.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			// The base lines come first, so anything the base class emits runs before this grid's
			// configuration code.
			base.AppendSpecificSaveSettingsCode(sb);

			if (this.ShouldGenerateGridConfiguration())
			{
				// The configuration and column variable names are taken from the form root, so
				// this block expects the root element to be a WebFormNode.
				WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
				if (this.ShouldGenerateAllowRuntimeColumnSelection())
				{
					// The LoadAvailableColumns subroutine is called before the configuration is
					// loaded, so its work is done by the time K2BLoadGridConfiguration runs.
					AppendLine(sb, "Do " + this.GetMethodName("LoadAvailableColumns"));
				}

				AppendLine(sb, $"K2BLoadGridConfiguration.Call(&Pgmname, !\"{this.InternalName}\", &{webFormNode.GetInternalName("GridConfiguration")})");

				// This uses GetAllowRuntimeColumnSelectionValue, not the ShouldGenerate check
				// above. The loop is emitted only when at least one attribute, variable or SDT
				// variable column is hideable.
				if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars))
				{
					// Emits a loop over the loaded columns with one Case per hideable column. For
					// an attribute CustomerName this gives Case &GridColumn.AttributeName =
					// !"CustomerName", followed by ShowAttribute set from that column's visibility
					// variable (variable names taken from the form and the column).
					AppendLine(sb, $"For &{webFormNode.GetInternalName("GridColumn")} In &{webFormNode.GetInternalName("GridConfiguration") + ".GridColumns"}");
					AppendLine(sb, "\tDo Case");
					#region Attributes

					foreach (AttributeNode att in hideableAtts)
					{
						AppendLine(sb, $"\tCase &{webFormNode.GetInternalName("GridColumn")}.AttributeName = !\"{att.Format()}\"");
						AppendLine(sb, $"\t\t&{webFormNode.GetInternalName("GridColumn")}.ShowAttribute = &{att.GetInternalName("IsVisibleVariable")}");
					}
					#endregion

					#region Variables

					// Variable columns are matched with a leading & and SDT columns with an SDT:
					// prefix, so the three kinds of column never share an AttributeName key.
					foreach (VariableNode var in hideableVars)
					{
						AppendLine(sb, $"\tCase &{webFormNode.GetInternalName("GridColumn")}.AttributeName = !\"&{var.Format()}\"");
						AppendLine(sb, $"\t\t&{webFormNode.GetInternalName("GridColumn")}.ShowAttribute = &{var.GetInternalName("IsVisibleVariable")}");
					}
					#endregion
					#region SDTs

					foreach (SDTVariableNode var in hideableSDTVars)
					{
						AppendLine(sb, $"\tCase &{webFormNode.GetInternalName("GridColumn")}.AttributeName = !\"SDT:{var.Format()}\"");
						AppendLine(sb, $"\t\t&{webFormNode.GetInternalName("GridColumn")}.ShowAttribute = &{var.GetInternalName("IsVisibleSDTVariable")}");
					}
					#endregion
					AppendLine(sb, "\t\tEndCase");
					AppendLine(sb, "EndFor");
				}

				// The freeze flag is written into the saved configuration only when
				// FreezeColumnTitles is set to Always.
				if (this.FreezeColumnTitles == FreezeColumnTitlesEnum.Always)
				{
					AppendLine(sb, $"&{webFormNode.GetInternalName("GridConfiguration")}.FreezeColumnTitles = &{this.GetInternalName("FreezeColumnTitles")}");
				}

				AppendLine(sb, $"K2BSaveGridConfiguration.Call(&Pgmname, !\"{this.InternalName}\",&{webFormNode.GetInternalName("GridConfiguration")}, True)");
			}

			// Copies the current grid order into the SelectedOrderBy variable, and only when both
			// the order-by control and its UI are generated.
			if (this.ShouldGenerateOrderByUserControl() && this.ShouldGenerateOrderByUI())
			{
				AppendLine(sb, $"&{this.GetInternalName("SelectedOrderBy")} = &{this.GetInternalName("GridSettingsOrderedBy")}");
			}
		}

		// Returns true when any column can be hidden at runtime. The out sequences are deferred
		// Where queries over the columns' children, so each enumeration runs the filter again.
		// Attribute and SDT columns must pass the implicit and any-or-grid-only checks. Variable
		// columns must also not be required.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			GridColumnsNode columns = this.GetChildByType<GridColumnsNode>();

			hideableAtts = columns.GetChildrenByType<AttributeNode>().Where(att => CheckIfImplicit(att) && CheckPropertyAnyOrGridOnly(att));
			hideableVars = columns.GetChildrenByType<VariableNode>().Where(var => CheckPropertyAnyOrGridOnly(var) && !CheckIfRequired(var) && CheckIfImplicit(var));
			hideableSDTVars = columns.GetChildrenByType<SDTVariableNode>().Where(var => CheckPropertyAnyOrGridOnly(var) && CheckIfImplicit(var));
			return (!hideableAtts.IsEmpty() || !hideableVars.IsEmpty() || !hideableSDTVars.IsEmpty());
		}
		#endregion

		#region Abstract members implementation

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override void LoadComboActions(StringBuilder sb)
		{
			#region Master actions

			// Only action groups placed directly under Columns that implement IInitialize get
			// initialization code, built for the Load event with an empty first argument and a
			// null third argument.
			foreach (IInitialize action in SelectElements<ActionGroupNode>("Columns/ActionGroup").OfType<IInitialize>())
			{
				AppendLine(sb, action.Initialize(string.Empty, Event_Type.Load, null));
			}
			#endregion
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			// Keeps only SDT columns that have Refresh set and are not base types; the cast
			// succeeds because GridSDTVariables holds IGridSDTVariableNode items.
			return from v in GridSDTVariables where (v as IGridSDTVariableNode).Refresh && !v.IsBaseType select v;
		}

		// Builds a new collection from the Variable children under Columns on each read, so adding
		// to or removing from the result leaves the node's children unchanged, and every read
		// repeats the search.
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				BaseCollection<IGridVariableNode> result = new BaseCollection<IGridVariableNode>();
				foreach (VariableNode variable in SelectElements<VariableNode>("Columns/Variable").OfType<VariableNode>())
				{
					result.Add(variable);
				}
				return result;
			}
		}

		// Builds a fresh collection on each read from the SDTVariable children directly under
		// Columns.
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				BaseCollection<IGridSDTVariableNode> result = new BaseCollection<IGridSDTVariableNode>();
				foreach (var variable in SelectElements<SDTVariableNode>("Columns/SDTVariable"))
				{
					result.Add(variable);
				}
				return result;
			}
		}

		// Builds a fresh collection on each read from the Attribute children directly under
		// Columns.
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				BaseCollection<IGridAttributeNode> result = new BaseCollection<IGridAttributeNode>();
				foreach (var variable in SelectElements<AttributeNode>("Columns/Attribute"))
				{
					result.Add(variable);
				}
				return result;
			}
		}

		internal override BaseCollection<IInitialize> InGridActions
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				var result = new BaseCollection<IInitialize>();
				// For SmartDevices forms, action groups are returned as single items next to plain
				// actions. For other generators, the actions inside each group are returned one by
				// one instead of the group.
				if (FormDesignerPart.RootElement as WebFormNode is WebFormNode rootEl && rootEl.WebFormGenerator == WebFormGenerators_Enum.SmartDevices)
				{
					result.AddRange(this.SelectElements<IInitialize>("Columns/Action | Columns/ActionGroup"));
				}
				else
				{
					result.AddRange(this.SelectElements<IInitialize>("Columns/Action | Columns/ActionGroup/Action"));
				}
				return result;
			}
		}
		#endregion

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override bool HandlesOrderSelectionInGrid()
		{
			// This grid always handles order selection itself, and nothing here depends on its
			// state.
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			// Emits nothing unless the columns or the rows carry conditional classes.
			var columns = GetChildByType<GridColumnsNode>();
			if (!HasConditionalRowOrCellClasses(columns))
			{
				return;
			}

			// With row classes, each condition becomes a Case that passes its theme class on to
			// the child code, and Otherwise passes null. With two conditions this emits Do Case,
			// two Case branches, one Otherwise and EndCase. The return stops the single
			// unconditional call below from being emitted as well.
			if (HasConditionalRowClasses())
			{
				AppendLine(sb, "Do Case");
				foreach (var cc in ConditionalRowClasses.ConditionalClasses)
				{
					AppendLine(sb, "Case " + cc.Expression);
					AppendChildConditionalClassCodeForRowClass(sb, (string)cc.ThemeClass);
				}
				AppendLine(sb, "Otherwise");
				AppendChildConditionalClassCodeForRowClass(sb, null);
				AppendLine(sb, "EndCase");
				return;
			}

			// Only cell-level conditional classes exist here, so the child code is emitted once
			// with no row class.
			AppendChildConditionalClassCodeForRowClass(sb, null);
		}
	}
}
