/*
 * Defines a grid node for a web panel designer. Its class attributes declare the controls,
 * variables, events and subroutines created for each grid instance. Its methods write fragments of
 * generated event source into StringBuilders. The save-settings path loads the stored grid
 * configuration and, inside a generated For/Do Case loop, copies each hideable column's visibility
 * flag into it; it then optionally copies the frozen-titles flag and saves the configuration back.
 * The column and action properties select child nodes by path expressions under Columns, so their
 * result reflects the node tree at the moment of the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;


using Artech.Common.Collections;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Enumerators;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.WebForm.CodeGenerators;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.WebForm.Grid;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every ControlDef, VariableDef and MethodDef pattern embeds {InternalName}, so each grid on a
	// panel gets its own set of names; for a grid named Orders, the GridOrder pattern yields
	// GridOrder_Orders.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[ControlDef("OrderByUC", ControlType_Enum.GXUserControl, ControlVisibilityType_Enum.Subform, "OrderByUC_{InternalName}", false)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Form, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.GXUserControl, ControlVisibilityType_Enum.Subform, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.GXUserControl, ControlVisibilityType_Enum.Subform, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.GXUserControl, ControlVisibilityType_Enum.Subform, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Subform, "GridOrders_{InternalName}", true)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.GXUserControl, ControlVisibilityType_Enum.Subform, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.GXUserControl, ControlVisibilityType_Enum.Subform, "ColumnFilterSections_{InternalName}", false)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Subform, "GridTotal_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.GXUserControl, ControlVisibilityType_Enum.Subform, "Export_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Subform, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Subform, "GridTotals_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Subform, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Subform, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Subform, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Subform, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Subform, "GridColumns_{InternalName}", true)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.GXUserControl, ControlVisibilityType_Enum.Subform, "OverflowMenuUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.GXUserControl, ControlVisibilityType_Enum.Subform, "ExportToCsv_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.GXUserControl, ControlVisibilityType_Enum.Subform, "GridFiltersUC_{InternalName}", false)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subform, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subform, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subform, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Subform, "GridOrder_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Subform, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Subform, "'Export_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Subform, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Subform, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Subform, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Subform, "OrderByUC_{InternalName}.OrderByChanged", true)]

	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{
		#region SaveSettings

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			// The base class writes its settings code first, so the grid-configuration statements
			// below always follow it in the generated routine.
			base.AppendSpecificSaveSettingsCode(sb);

			if (ShouldGenerateGridConfiguration())
			{
				// The root element is expected to be a WebFormNode; for any other root the as-cast
				// yields null, and the GetVariableName calls below would then throw.
				WebFormNode panel = FormDesignerPart.RootElement as WebFormNode;

				if (ShouldGenerateAllowRuntimeColumnSelection())
				{
					// The available columns are loaded before the configuration call, so the
					// generated code has the column list in place when the stored configuration is
					// read.
					sb.AppendLine("Do " + GetMethodName("LoadAvailableColumns"));
				}

				// Placeholder {1} is the grid's InternalName, written as a literal, and {0} is the
				// panel's configuration variable; for a grid Orders this gives
				// SELDAZOLoadGridConfiguration.Call(&Pgmname, !"Orders", &<config variable>).
				sb.AppendLine(String.Format("SELDAZOLoadGridConfiguration.Call(&Pgmname, !\"{1}\", &{0})", panel.GetVariableName("GridConfiguration"), InternalName));

				System.Collections.Generic.IEnumerable<AttributeNode> hideableAtts;
				System.Collections.Generic.IEnumerable<VariableNode> hideableVars;
				System.Collections.Generic.IEnumerable<SDTVariableNode> hideableSDTVars;

				// The && short-circuits, so the hideable columns are computed only when runtime
				// column selection is allowed; the out sequences are used only inside this block.
				if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out hideableAtts, out hideableVars, out hideableSDTVars))
				{
					sb.AppendLine(String.Format("For &{0} In &{1}", panel.GetVariableName("GridColumn"), panel.GetVariableName("GridConfiguration") + ".GridColumns"));
					sb.AppendLine("\tDo Case");

					// Each hideable column becomes one Case branch that matches the stored column
					// name and copies that column's visibility variable into ShowAttribute.
					foreach (AttributeNode att in hideableAtts)
					{
						sb.AppendLine(String.Format("\tCase &{1}.AttributeName = !\"{0}\"", att.Name, panel.GetVariableName("GridColumn")));
						sb.AppendLine(String.Format("\t\t&{1}.ShowAttribute = &{0}", att.GetVariableName("IsVisibleVariable"), panel.GetVariableName("GridColumn")));
					}

					foreach (VariableNode var in hideableVars)
					{
						// Variable columns are matched with a leading &, so a variable Total is
						// keyed as !"&Total", which keeps it apart from an attribute with the same
						// name.
						sb.AppendLine(String.Format("\tCase &{1}.AttributeName = !\"&{0}\"", var.Name, panel.GetVariableName("GridColumn")));
						sb.AppendLine(String.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetVariableName("IsVisibleVariable"), panel.GetVariableName("GridColumn")));
					}

					foreach (SDTVariableNode var in hideableSDTVars)
					{
						// SDT variable columns are keyed with an SDT: prefix and take their flag
						// from IsVisibleSDTVariable instead of IsVisibleVariable.
						sb.AppendLine(String.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", var.Name, panel.GetVariableName("GridColumn")));
						sb.AppendLine(String.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetVariableName("IsVisibleSDTVariable"), panel.GetVariableName("GridColumn")));
					}

					sb.AppendLine("\t\tEndCase");
					sb.AppendLine("EndFor");
				}

				// The flag is copied only for the True value of the enum; any other value leaves
				// the loaded configuration's setting as it was before saving.
				if (FreezeColumnTitles == FreezeColumnTitlesEnum.True)
				{
					sb.AppendLine("&" + panel.GetVariableName("GridConfiguration") + ".FreezeColumnTitles = &" + GetVariableName("FreezeColumnTitles"));
				}

				// The same program name and grid literal used for loading are passed here, so the
				// configuration is saved back under the key it was read from.
				sb.AppendLine(String.Format("SELDAZOSaveGridConfiguration.Call(&Pgmname, !\"{1}\",&{0}, True)", panel.GetVariableName("GridConfiguration"), InternalName));
			}

			if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
			{
				// The assignment is written only when both the order-by control and the order-by
				// UI are generated.
				sb.AppendLine("&" + GetVariableName("SelectedOrderBy") + " = &" + GetVariableName("GridSettingsOrderedBy"));
			}
		}

		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldGenerateRuntimeColumnSelection(out System.Collections.Generic.IEnumerable<AttributeNode> hideableAtts,
			out System.Collections.Generic.IEnumerable<VariableNode> hideableVars, out System.Collections.Generic.IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			// The grid must have a GridColumnsNode child, because the lines below dereference it
			// without a check.
			var columnsProvider = GetChildByType<GridColumnsNode>();
			// The Where queries are deferred, so they run during IsEmpty here and again when the
			// caller enumerates the out sequences. Variables flagged IsID are excluded as hideable
			// columns.
			hideableAtts = columnsProvider.GetChildrenByType<AttributeNode>().Where(att => att.IsVisible && att.IsAvailableInGridProperties);
			hideableVars = columnsProvider.GetChildrenByType<VariableNode>().Where(@var => @var.IsVisible && !@var.IsID && @var.IsAvailableInGridProperties);
			hideableSDTVars = columnsProvider.GetChildrenByType<SDTVariableNode>().Where(var => var.IsVisibleSDTVariable && var.IsAvailableInGridProperties);

			// The method returns true as soon as any of the three sets has a member, and checks
			// attributes, then variables, then SDT variables.
			if (!hideableAtts.IsEmpty())
			{
				return true;
			}
			if (!hideableVars.IsEmpty())
			{
				return true;
			}
			return !hideableSDTVars.IsEmpty();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void LoadComboActions(StringBuilder sb)
		{
			// Only ActionGroup children of Columns are initialized for the Load event, each with
			// an empty name and null for the last two arguments; their output is appended in
			// document order.
			foreach (IInitialize iact in SelectElements("Columns/ActionGroup"))
			{
				sb.Append(iact.Initialize(string.Empty, Event_Type.Load, null, null));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			VariableNode variableNode;
			SDTVariableNode sdtVariableNode;

			// The union path visits both kinds of variable column. The iterator is lazy, so the
			// selection runs again on each enumeration and yields only children flagged
			// IsMultiRow.
			foreach (BaseWebPanelNode child in SelectElements("Columns/Variable | Columns/SDTVariable"))
			{

				if (IsSDT(child))
				{
					sdtVariableNode = child as SDTVariableNode;
					if (sdtVariableNode.IsMultiRow)
					{
						yield return sdtVariableNode;
					}
				}
				else if (IsVariable(child))
				{
					variableNode = child as VariableNode;
					if (variableNode.IsMultiRow)
					{
						yield return variableNode;
					}
				}
			}
		}

		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// A new collection is built on every get, so adding to or removing from the
				// returned list does not change the node's children.
				BaseCollection<IGridVariableNode> list = new BaseCollection<IGridVariableNode>();
				foreach (VariableNode grdVar in SelectElements("Columns/Variable"))
				{
					list.Add(grdVar);
				}
				return list;
			}
		}

		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseCollection<IGridSDTVariableNode> list = new BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode grdVar in SelectElements("Columns/SDTVariable"))
				{
					list.Add(grdVar);
				}
				return list;
			}
		}

		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The foreach casts each selected element to AttributeNode, so an element of
				// another type under Columns/Attribute would throw InvalidCastException.
				BaseCollection<IGridAttributeNode> list = new BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode grdAtt in SelectElements("Columns/Attribute"))
				{
					list.Add(grdAtt);
				}
				return list;
			}
		}

		internal override BaseCollection<IInitialize> InGridActions
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseCollection<IInitialize> actionsColl = new BaseCollection<IInitialize>();
				// For the TransactionOnForm generator, whole ActionGroup nodes are taken as
				// initializers. Otherwise the actions inside groups are taken one by one.
				// Top-level actions under Columns are included in both cases.
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.TransactionOnForm)
				{
					actionsColl.AddRange(SelectElements("Columns/Action | Columns/ActionGroup").Cast<IInitialize>());
				}
				else
				{
					actionsColl.AddRange(SelectElements("Columns/Action | Columns/ActionGroup/Action").Cast<IInitialize>());
				}

				return actionsColl;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override bool HandlesOrderSelectionInGrid()
		{
			// This grid type always reports that it handles order selection itself.
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			GridColumnsNode node = GetChildByType<GridColumnsNode>();
			// When neither rows nor cells have conditional classes, no load code is written at
			// all.
			if (!HasConditionalRowOrCellClasses(node))
			{
				return;
			}

			if (!HasConditionalRowClasses())
			{
				// Without row conditions, the child cell-class code is written once with a null
				// row class and no Do Case around it.
				AppendChildConditionalClassCodeForRowClass(sb, null);
				return;
			}

			// Each row condition becomes a Case with its row class, and Otherwise passes null.
			// With two conditions c1 and c2 the output is: Do Case, Case c1, code(class1), Case
			// c2, code(class2), Otherwise, code(null), EndCase.
			sb.AppendLine("Do Case");
			foreach (ConditionalThemeClass themeClass in this.ConditionalRowClasses.ConditionalClasses)
			{
				sb.AppendLine("Case " + themeClass.Condition);
				AppendChildConditionalClassCodeForRowClass(sb, (String)themeClass.RowClass);
			}
			sb.AppendLine("Otherwise");
			AppendChildConditionalClassCodeForRowClass(sb, null);
			sb.AppendLine("EndCase");
		}
	}
}
