/*
 * Generates script text for a grid node of a web panel and exposes that grid's columns and actions
 * to the shared grid generator. The save-settings step calls LoadAvailableColumns when column
 * selection is enabled, loads the stored grid configuration, copies each hideable column's
 * visibility flag into it, optionally sets frozen titles, and saves it back. The column and action
 * properties query child elements by path under "Columns" on each access. The load step emits
 * row-class code through a case statement over the conditional row classes. The class attributes
 * declare the per-grid variables, methods and controls the generated code refers to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each generated name substitutes the node's InternalName into its template; for a grid named
	// Orders, "GridOrders_{InternalName}" becomes GridOrders_Orders and the export control becomes
	// Export_Orders.
	[NodeDefinitionAttribute("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Public, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Public, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Public, "GridMetadata_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Public, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Public, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Public, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.UserDefinedSubroutine, MethodVisibilityType_Enum.Custom, "'E_ApplyGridConfiguration({InternalName})'", true)] //This method is used to set configuration of the grid
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.UserDefinedSubroutine, MethodVisibilityType_Enum.Custom, "'E_ApplyFreezeColumnTitles({InternalName})'", true)] //This method is used to freeze title row of the grid
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.UserDefinedSubroutine, MethodVisibilityType_Enum.Internal, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Custom, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.UserDefinedSubroutine, MethodVisibilityType_Enum.Custom, "'E_HideShowColumns({InternalName})'", true)] //This method is used to hide and show columns of the grid
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Custom, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Custom, "'Export_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Custom, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Custom, ControlVisibilityType_Enum.Custom, "SELDAZOSelectColumns{InternalName}", false)] //This control allow us to hide columns at run time
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Custom, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("ExportControl", ControlType_Enum.Custom, ControlVisibilityType_Enum.Custom, "Export_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Custom, ControlVisibilityType_Enum.Custom, "ColumnFilterSections_{InternalName}", false)] //This control allow us to filter section column at run time
	[ControlDef("ExtendedGridUC", ControlType_Enum.Custom, ControlVisibilityType_Enum.Custom, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Custom, ControlVisibilityType_Enum.Custom, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Custom, ControlVisibilityType_Enum.Custom, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Custom, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Custom, "'ImportFromCsv_{InternalName}'", true)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Custom, ControlVisibilityType_Enum.Custom, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Custom, ControlVisibilityType_Enum.Custom, "ImportFromCsvControl_{InternalName}", false)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity
	{
		// Extends the base save code with two independent blocks, grid configuration and order-by,
		// each guarded by its own checks.
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			// Base lines are appended first, so the grid-specific statements always follow them in
			// the generated routine.
			base.AppendSpecificSaveSettingsCode(sb);

			if (ShouldGenerateGridConfiguration())
			{
				// GridConfiguration and GridColumn are looked up on the root form node, so their
				// names come from the form rather than from this grid.
				WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
				if (ShouldGenerateAllowRuntimeColumnSelection())
				{
					// Emitted before the configuration load so the available columns are loaded
					// before the configuration is read and saved.
					sb.AppendLine($"Do {GetMethodName("LoadAvailableColumns")}");
				}
				// The configuration is identified by the program name together with this grid's
				// analytics name, the same pair passed to the save call below.
				sb.AppendLine($"SELDAZOLoadGridConfiguration.Call(&Pgmname, !\"{this.GetAnalyticsName()}\", &{webFormNode.GetVariableName("GridConfiguration")})");

				IEnumerable<AttributeNode> hideableAtts;
				IEnumerable<VariableNode> hideableVars;
				IEnumerable<SDTVariableNode> hideableSDTVars;
				// The runtime-selection flag is tested first; the column query runs only when it
				// is true, and its three result sequences are read only inside this block.
				if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out hideableAtts, out hideableVars, out hideableSDTVars))
				{
					// The generated loop walks every stored column and, via the case below, copies
					// the visibility variable of the matching designer column into ShowAttribute.
					sb.AppendLine($"For &{webFormNode.GetVariableName("GridColumn")} In &{webFormNode.GetVariableName("GridConfiguration")}.GridColumns");
					sb.AppendLine("\tDo Case");
					foreach (var att in hideableAtts)
					{
						// Attribute columns match on the bare object name, variables on "&" plus
						// the name, and SDT variables on "SDT:" plus the name; a variable named
						// Total is matched as "&Total".
						sb.AppendLine($"\tCase &{webFormNode.GetVariableName("GridColumn")}.AttributeName = !\"{att.ObjectName}\"");
						sb.AppendLine($"\t\t&{webFormNode.GetVariableName("GridColumn")}.ShowAttribute = &{att.GetVariableName("IsVisibleVariable")}");
					}
					foreach (var var in hideableVars)
					{
						sb.AppendLine($"\tCase &{webFormNode.GetVariableName("GridColumn")}.AttributeName = !\"&{var.ObjectName}\"");
						sb.AppendLine($"\t\t&{webFormNode.GetVariableName("GridColumn")}.ShowAttribute = &{var.GetVariableName("IsVisibleVariable")}");
					}
					foreach (var var in hideableSDTVars)
					{
						sb.AppendLine($"\tCase &{webFormNode.GetVariableName("GridColumn")}.AttributeName = !\"SDT:{var.ObjectName}\"");
						sb.AppendLine($"\t\t&{webFormNode.GetVariableName("GridColumn")}.ShowAttribute = &{var.GetVariableName("IsVisibleSDTVariable")}");
					}
					sb.AppendLine("\t\tEndCase");
					sb.AppendLine("EndFor");
				}
				// Frozen titles are written into the configuration only for FixedFirstRow; for
				// other settings the stored value is not touched by this code.
				if (FreezeColumnTitles == FreezeColumnTitlesEnum.FixedFirstRow)
				{
					sb.AppendLine($"&{webFormNode.GetVariableName("GridConfiguration")}.FreezeColumnTitles = &{GetVariableName("FreezeColumnTitles")}");
				}
				sb.AppendLine($"SELDAZOSaveGridConfiguration.Call(&Pgmname, !\"{this.GetAnalyticsName()}\",&{webFormNode.GetVariableName("GridConfiguration")}, True)");
			}

			if (ShouldGenerateOrderByUserControl())
			{
				// SelectedOrderBy is refreshed from GridSettingsOrderedBy only when both the
				// order-by control and its UI are generated.
				if (ShouldGenerateOrderByUI())
				{
					sb.AppendLine($"&{GetVariableName("SelectedOrderBy")} = &{GetVariableName("GridSettingsOrderedBy")}");
				}
			}
		}

		// Returns true when at least one grid column can be hidden at run time, handing the
		// matching attributes, variables and SDT variables back through the out parameters.
		public bool ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			// Each Where is deferred, so the filters run again every time the caller enumerates a
			// sequence, not just once here.
			hideableSDTVars = this.GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where((var) =>
			{
				return var.IsCustomAttribute && var.IsAllowRuntimeColumnSelection;
			});
			hideableAtts = this.GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().Where((att) =>
			{
				return att.IsCustomAttribute && att.AllowRuntimeColumnSelection;
			});
			hideableVars = this.GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().Where((var) =>
			{
				// Variables have one more condition than attributes: they must not be Nullable.
				return var.IsCustomVariable && (var.Nullable == false) && var.AllowRuntimeColumnSelection;
			});
			// All three out parameters are already assigned, so returning early on the first
			// non-empty sequence leaves none unset.
			if (!Jalnora.Common.Collections.Enumerable.IsEmpty(hideableAtts))
				return true;
			if (!Jalnora.Common.Collections.Enumerable.IsEmpty(hideableVars))
				return true;
			if (!Jalnora.Common.Collections.Enumerable.IsEmpty(hideableSDTVars))
				return true;
			return false;
		}

		// Appends each action group's initialization code for the Load event, passing an empty
		// string as the first argument.
		internal override void LoadComboActions(System.Text.StringBuilder sb)
		{
			foreach (var action in SelectElements("Columns/ActionGroup"))
			{
				sb.Append(((IInitialize)action).Initialize(string.Empty, Event_Type.Load));
			}
		}

		#region IGrid Members

		// Lazily yields each SDT column that holds several rows: a Collection or Multiline
		// collection type, or one that IsMultiLineObject reports as multi-line.
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			foreach (SDTVariableNode column in SelectElements("Columns/SDTVariable"))
			{
				if (column.CollectionType == SDTCollection_Type.Collection || column.CollectionType == SDTCollection_Type.Multiline || IsMultiLineObject(column))
					yield return column;
			}
		}

		// Builds a new collection on every access, filled with the Variable elements under Columns
		// in the order SelectElements returns them.
		internal override Jalnora.Common.Collections.BaseCollection<IGridVariableNode> GridVariables
		{
			get 
			{
				Jalnora.Common.Collections.BaseCollection<IGridVariableNode> gridVars = new Jalnora.Common.Collections.BaseCollection<IGridVariableNode>();
				foreach (VariableNode column in SelectElements("Columns/Variable"))
				{
					gridVars.Add(column);
				}
				return gridVars;
			}
		}

		// Like GridVariables, but filled from the SDTVariable elements under Columns.
		internal override Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode> gridSDTVars = new Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode column in SelectElements("Columns/SDTVariable"))
				{
					gridSDTVars.Add(column);
				}
				return gridSDTVars;
			}
		}

		// Like GridVariables, but filled from the Attribute elements under Columns.
		internal override Jalnora.Common.Collections.BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				Jalnora.Common.Collections.BaseCollection<IGridAttributeNode> gridAtts = new Jalnora.Common.Collections.BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode column in SelectElements("Columns/Attribute"))
				{
					gridAtts.Add(column);
				}
				return gridAtts;
			}
		}
		#endregion

		// Which actions count as in-grid depends on the form's generator.
		internal override Jalnora.Common.Collections.BaseCollection<IInitialize> InGridActions
		{
			get
			{
				Jalnora.Common.Collections.BaseCollection<IInitialize> actions = new Jalnora.Common.Collections.BaseCollection<IInitialize>();

				// For SantaFeBlue the action groups themselves are listed alongside the direct
				// actions; for other generators each group is flattened into the actions it
				// contains.
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SantaFeBlue)
				{
					// Cast throws if any selected element does not implement IInitialize.
					actions.AddRange(SelectElements("Columns/Action | Columns/ActionGroup").Cast<IInitialize>());
				}
				else
				{
					actions.AddRange(SelectElements("Columns/Action | Columns/ActionGroup/Action").Cast<IInitialize>());
				}
				return actions;
			}
		}


		// Always true for this node type, telling the shared generator that order selection is
		// handled by the grid itself.
		internal override bool HandlesOrderSelectionInGrid()
		{
			return true;
		}


		// Emits row-class code only when the grid has conditional row or cell classes; otherwise
		// no load code is added here.
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			GridColumnsNode columns = this.GetChildByType<GridColumnsNode>();

			// Cell classes alone still reach this branch; without row conditions the class code is
			// emitted once with a null class name.
			if (HasConditionalRowOrCellClasses(columns))
			{
				if (HasConditionalRowClasses())
				{
					// With conditions "A" and "B" this produces Case A, Case B, Otherwise and
					// EndCase, each case followed by its class code.
					sb.AppendLine("Do Case");
					foreach (var conditional in ConditionalRowClasses.ConditionalClasses)
					{
						sb.AppendLine("Case " + conditional.Condition);
						AppendChildConditionalClassCodeForRowClass(sb, conditional.ClassName);
					}
					sb.AppendLine("Otherwise");
					// Rows that match no condition still get the child code, with null as the
					// class name.
					AppendChildConditionalClassCodeForRowClass(sb, null);
					sb.AppendLine("EndCase");
				}
				else
				{
					AppendChildConditionalClassCodeForRowClass(sb, null);
				}
			}
		}
	}
}
