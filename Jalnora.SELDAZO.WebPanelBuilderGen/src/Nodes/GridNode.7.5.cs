/*
 * Generates source-code text for a grid node in a web panel designer, appending lines to a
 * StringBuilder that the base class passes in. The class attributes declare the methods, controls
 * and variables that the grid provides, each named from a template that embeds {InternalName}. The
 * save-settings path emits code that loads the grid configuration, copies the current column
 * visibility and freeze settings into it, and saves it back. The load path emits a Case block that
 * applies conditional row classes. The collection properties gather child column nodes by path and
 * build a new collection on every read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.UI.Framework;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Constants;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Enums;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Common.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name template below embeds {InternalName}, so the generated method, control and
	// variable names carry the grid's own name.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]

	[MethodDef("SwitchToGridView", MethodType_Enum.Public, MethodVisibilityType_Enum.MethodDependsOnGridColumns, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.ControlDependsOnGridColumns, "SELDAZOSelectColumns{InternalName}", false)]

	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.ControlDependsOnGridColumns, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.ControlDependsOnGridColumns, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.ControlDependsOnGridColumns, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.ControlDependsOnGridColumns, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.ControlDependsOnGridColumns, "Export_{InternalName}", false)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Protected, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Protected, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Protected, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Protected, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Protected, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Protected, "GridOrder_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.ControlDependsOnGridColumns, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.ControlDependsOnGridColumns, "FreezeColumnTitlesContainer_{InternalName}", false)]

	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Protected, "SelectedOrderBy_{InternalName}", true)]

	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Protected, "GridMetadata_{InternalName}", true)]

	// Column settings usercontrol variables
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Protected, "FreezeColumnTitles_{InternalName}", true)]

	// Export to CSV user control variables
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Protected, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Protected, "ExcelErr_{InternalName}", true)]

	public class GridNode : BaseGridNode,
		Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator,
		Jalnora.SELDAZO.Common.IGrid,
		Jalnora.SELDAZO.Common.IStandardActionsSecurity,
		Jalnora.SELDAZO.Common.Interop.IGenerateObject,
		Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator
	{
		// Runs the base class first, so its generated lines come before the grid-specific ones.
		// The emitted order of load configuration, change fields, then save configuration matters:
		// each assignment in between edits the configuration that was just loaded.
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			base.AppendSpecificSaveSettingsCode(sb);

			if (ShouldGenerateGridConfiguration())
			{
				// GridConfiguration and GridColumn are variables of the form rather than the grid,
				// so their names are taken from the root WebFormNode and not from this node.
				WebFormNode parent = FormDesignerPart.RootElement as WebFormNode;

				// The LoadAvailableColumns subroutine call is emitted ahead of the configuration
				// load, but only when runtime column selection is to be generated.
				if (ShouldGenerateAllowRuntimeColumnSelection())
					sb.AppendLine("Do " + GetMethodName("LoadAvailableColumns"));

				// {0} is the form's configuration variable and {1} is the grid's InternalName as a
				// string literal. For example, if the grid is named Grid1 and the variable name
				// resolves to Cfg, the output is SELDAZOLoadGridConfiguration.Call(&Pgmname,
				// !"Grid1", &Cfg).
				sb.AppendLine(string.Format("SELDAZOLoadGridConfiguration.Call(&Pgmname, !\"{1}\", &{0})", parent.GetVariableName("GridConfiguration"), InternalName));

				IEnumerable<AttributeNode> hideableAtts;
				IEnumerable<VariableNode> hideableVars;
				IEnumerable<SDTVariableNode> hideableSDTVars;

				// Because of the short-circuit, the hideable column lists are computed only when
				// runtime column selection is switched on. The loop is emitted only if at least
				// one column can be hidden.
				if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out hideableAtts, out hideableVars, out hideableSDTVars))
				{
					// The generated loop walks the saved columns and matches each one by
					// AttributeName. An attribute matches on its bare name, a variable on its name
					// prefixed with &, and an SDT variable on its name prefixed with SDT:. For
					// example, a variable Total yields Case &GridColumn.AttributeName = !"&Total".
					sb.AppendLine(string.Format("For &{0} In &{1}", parent.GetVariableName("GridColumn"), parent.GetVariableName("GridConfiguration") + ".GridColumns"));
					sb.AppendLine("\tDo Case");
					foreach (AttributeNode attNode in hideableAtts)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"{0}\"", attNode.Name, parent.GetVariableName("GridColumn")));
						// Each matched column takes its ShowAttribute value from the node's own
						// visibility variable. That variable holds what the user currently sees,
						// and it is what gets saved.
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", attNode.GetVariableName("IsVisibleVariable"), parent.GetVariableName("GridColumn")));
					}
					foreach (VariableNode variableNode in hideableVars)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"&{0}\"", variableNode.Name, parent.GetVariableName("GridColumn")));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", variableNode.GetVariableName("IsVisibleVariable"), parent.GetVariableName("GridColumn")));
					}
					foreach (SDTVariableNode sdtVariableNode in hideableSDTVars)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", sdtVariableNode.Name, parent.GetVariableName("GridColumn")));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", sdtVariableNode.GetVariableName("IsVisibleSDTVariable"), parent.GetVariableName("GridColumn")));
					}
					sb.AppendLine("\t\tEndCase");
					sb.AppendLine("EndFor");
				}

				// The freeze setting is written into the configuration only in Runtime mode. In
				// any other mode the saved configuration's value is left as it was loaded.
				if (GetFreezeColumnTitlesValue() == FreezeColumnTitlesEnum.Runtime)
					sb.AppendLine("&" + parent.GetVariableName("GridConfiguration") + ".FreezeColumnTitles = &" + GetVariableName("FreezeColumnTitles"));

				// The save is emitted last so that it stores every field changed above.
				sb.AppendLine(string.Format("SELDAZOSaveGridConfiguration.Call(&Pgmname, !\"{1}\",&{0}, True)", parent.GetVariableName("GridConfiguration"), InternalName));
			}

			// This line is emitted only when both the order-by user control and the order-by UI
			// are generated. It copies the grid settings' current order into the SelectedOrderBy
			// variable.
			if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
				sb.AppendLine("&" + GetVariableName("SelectedOrderBy") + " = &" + GetVariableName("GridSettingsOrderedBy"));
		}

		// A column is hideable if it is Visible and Hideable. Plain variables must also be
		// non-editable. The Where queries are lazy: IsEmpty enumerates them here, and callers
		// enumerate them again when they consume the out values. Returns true as soon as any of
		// the three lists is non-empty, checking attributes, then variables, then SDT variables.
		public bool ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			hideableAtts = GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().Where(att => att.Visible && att.Hideable);
			hideableVars = GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().Where(var => var.Visible && !var.Editable && var.Hideable);
			hideableSDTVars = GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where(var => var.Visible && var.Hideable);

			if (!Jalnora.Common.Collections.Enumerable.IsEmpty(hideableAtts))
				return true;
			if (!Jalnora.Common.Collections.Enumerable.IsEmpty(hideableVars))
				return true;
			return !Jalnora.Common.Collections.Enumerable.IsEmpty(hideableSDTVars);
		}

		// Only action groups placed directly under Columns are initialized, each with an empty
		// string, the Load event and null. Their generated text is appended in selection order.
		internal override void LoadComboActions(StringBuilder sb)
		{
			foreach (IInitialize groupNode in SelectElements<ActionGroupNode>("Columns/ActionGroup").OfType<IInitialize>())
				sb.Append(groupNode.Initialize(string.Empty, Event_Type.Load, null));
		}

		// OfType keeps only the grid SDT variables that also implement IGridVariableNode and
		// silently drops any others.
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			return GridSDTVariables.OfType<IGridVariableNode>();
		}

		// A fresh collection is built on every read, so adding to or removing from the returned
		// collection does not change the grid's children.
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				BaseCollection<IGridVariableNode> variables = new BaseCollection<IGridVariableNode>();
				foreach (VariableNode variableNode in SelectElements<VariableNode>("Columns/Variable").OfType<VariableNode>())
					variables.Add(variableNode);
				return variables;
			}
		}

		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> variables = new BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode variableNode in SelectElements<SDTVariableNode>("Columns/SDTVariable"))
					variables.Add(variableNode);
				return variables;
			}
		}

		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				BaseCollection<IGridAttributeNode> variables = new BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode attNode in SelectElements<AttributeNode>("Columns/Attribute"))
					variables.Add(attNode);
				return variables;
			}
		}

		// In the Extended generator, action groups count as in-grid actions themselves. Otherwise
		// the group nodes are skipped, and the individual actions inside each group are selected
		// instead, alongside the actions placed directly under Columns.
		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> list = new BaseCollection<IInitialize>();
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Extended)
				{
					list.AddRange(SelectElements<IInitialize>("Columns/Action | Columns/ActionGroup"));
				}
				else
				{
					list.AddRange(SelectElements<IInitialize>("Columns/Action | Columns/ActionGroup/Action"));
				}
				return list;
			}
		}

		// This grid always reports that it handles order selection itself.
		internal override bool HandlesOrderSelectionInGrid()
		{
			return true;
		}

		// Nothing is emitted unless the columns have conditional row or cell classes.
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			GridColumnsNode columnsNode = GetChildByType<GridColumnsNode>();
			if (HasConditionalRowOrCellClasses(columnsNode))
			{
				// With row conditions present, each condition becomes a Case that passes its class
				// string to the helper. Otherwise passes null for rows that match no condition.
				// Without row conditions, the helper is called once with null, so any conditional
				// cell classes are still generated.
				if (HasConditionalRowClasses())
				{
					sb.AppendLine("Do Case");
					foreach (Jalnora.SELDAZO.Common.Types.ConditionalThemeClass cond in ConditionalRowClasses.ConditionalClasses)
					{
						sb.AppendLine("Case " + cond.Condition);
						AppendChildConditionalClassCodeForRowClass(sb, cond.ClassString);
					}
					sb.AppendLine("Otherwise");
					AppendChildConditionalClassCodeForRowClass(sb, null);
					sb.AppendLine("EndCase");
				}
				else
					AppendChildConditionalClassCodeForRowClass(sb, null);
			}
		}
	}
}
