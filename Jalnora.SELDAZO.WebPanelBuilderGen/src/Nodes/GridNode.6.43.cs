/*
 * Generates snippets of source text for a web panel grid from its node tree: bodies for the
 * column-selection, line-activation and view-switch methods, plus code for saving settings and for
 * loading rows. The class attributes declare the controls, methods and variables the grid
 * contributes, and the generator methods return null when a feature is off. GetHideableColumns is
 * shared by the column-selection popup and the save-settings code, so both work from the same set
 * of hideable columns. The collection properties build a fresh collection on every read from child
 * elements chosen by path.
 */
#region " Using Statements "

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Jalnora.Common.Collections;
using Jalnora.Common.Extensions;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Strings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Edit;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each declared control, method and variable name template embeds {InternalName}, which keeps
	// the names of several grids on one form apart.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("GridFiltersUC", ControlType_Enum.EmbeddedControl, ControlVisibilityType_Enum.Public, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.EmbeddedControl, ControlVisibilityType_Enum.Public, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.EmbeddedControl, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.EmbeddedControl, ControlVisibilityType_Enum.Public, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.EmbeddedControl, ControlVisibilityType_Enum.Public, "OrderByUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.EmbeddedControl, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]

	[MethodDef("ExportEvent",MethodType_Enum.Event,MethodVisibilityType_Enum.Public,"'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView",MethodType_Enum.Event,MethodVisibilityType_Enum.Protected,"'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns",MethodType_Enum.Event,MethodVisibilityType_Enum.Public,"'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Public, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Public, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// Returns null unless runtime column selection is on and at least one column is hideable.
		// Otherwise it returns two lines: a popup call with the program name and grid name, then
		// refresh. For InternalName Grid1 the first line is
		// SELDAZOSelectColumns.Popup(&Pgmname,"Grid1").
		[BaseDesignerNodeMethodImplementer("SelectColumns")]
		public string GenerateSelectColumnsMethod()
		{
			if (!AllowRuntimeColumnSelection)
			{
				return null;
			}
			StringBuilder sb = new StringBuilder();
			IEnumerable<AttributeNode> hideableAtts;
			IEnumerable<VariableNode> hideableVars;
			IEnumerable<SDTVariableNode> hideableSDTVars;
			GetHideableColumns(out hideableAtts, out hideableVars, out hideableSDTVars);
			// With nothing to hide, no popup code is produced, even though column selection is
			// allowed.
			if (hideableAtts.IsEmpty() && hideableVars.IsEmpty() && hideableSDTVars.IsEmpty())
			{
				return null;
			}
			sb.AppendFormat("SELDAZOSelectColumns.Popup(&Pgmname,\"{0}\")\n", InternalName);
			sb.Append("refresh\n");
			return sb.ToString();
		}

		// Returns an empty string, as distinct from null, only when both AllowSelection and
		// GenerateOnLineActivateEvent are true; in every other case it returns null.
		[BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine()
		{
			if (AllowSelection)
			{
				if (GenerateOnLineActivateEvent)
				{
					return string.Empty;
				}
			}
			return null;
		}

		// Uses the same two conditions as the subroutine generator, so the event is produced
		// exactly when the subroutine is. Its body calls the subroutine by the name ParentObject
		// resolves for it.
		[BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode()
		{
			if (AllowSelection)
			{
				if (GenerateOnLineActivateEvent)
				{
					return string.Format("Do {0}", ParentObject.GetMethod("OnLineActivateSubroutine"));
				}
			}
			return null;
		}

		// Only the SwitchToGridView key is handled here, and it yields null when
		// CanSwitchContentView is false; every other key goes to the base implementation.
		public override string GetMethod(MethodDefAttribute method)
		{
			if (method.Key == "SwitchToGridView")
			{
				if (!CanSwitchContentView)
				{
					return null;
				}
				return GenerateSwitchGridViewCode();
			}
			return base.GetMethod(method);
		}

		public string GenerateSwitchGridViewCode()
		{
			StringBuilder sb;
			var column = GetChildByType<GridColumnsNode>();
			// Without a GridColumnsNode child there is nothing to switch, so null is returned.
			if (column == null)
			{
				return null;
			}
			sb =new StringBuilder();
			Grid.AddSwitchGridViewCode(column,ParentObject.GetVariableByType(Types.GRID2), Grid.GetAvailableContentViewOptions(this), sb);
			return sb.ToString();
		}

		// Runs the base code first, then the column-visibility block, then the order-by
		// assignment, so the emitted code keeps that order.
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			base.AppendSpecificSaveSettingsCode(sb);

			if (AllowRuntimeColumnSelection)
			{
				// This block requires ParentObject to be a WebFormNode, because every variable
				// name below is resolved through parentForm.
				WebFormNode parentForm = ParentObject as WebFormNode;
				IEnumerable<AttributeNode> hideableAtts;
				IEnumerable<VariableNode> hideableVars;
				IEnumerable<SDTVariableNode> hideableSDTVars;
				GetHideableColumns(out hideableAtts, out hideableVars, out hideableSDTVars);
				if (!hideableAtts.IsEmpty() || !hideableVars.IsEmpty() || !hideableSDTVars.IsEmpty())
				{
					// The emitted sequence loads the available columns, reads the saved list, and
					// sets each entry's ShowAttribute from the matching column's visibility
					// variable. It then saves the list and calls HideShowColumns.
					sb.AppendLine(string.Format("Do {0}", ParentObject.GetMethod("LoadAvailableColumns")));
					// Loads the saved column list under the grid's InternalName. That key must
					// match the one passed to SELDAZOSaveGridColumns below, or saved settings are
					// written to a different entry than they are read from.
					sb.AppendLine(string.Format("SELDAZOLoadGridColumns.Call(&Pgmname, !\"{1}\", &{0})", parentForm.GetVariableByType("GridColumns"), InternalName));
					sb.AppendLine(string.Format("For &{0} In &{1}", parentForm.GetVariableByType("GridColumn"), parentForm.GetVariableByType("GridColumns")));
					sb.AppendLine("\tDo Case");
					foreach (AttributeNode Attribute in hideableAtts)
					{
						// Attribute entries are matched by their plain name.
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"{0}\"", Attribute.Name, parentForm.GetVariableByType("GridColumn")));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", Attribute.GetVariableByType("IsVisibleVariable"), parentForm.GetVariableByType("GridColumn")));
					}
					foreach (VariableNode var in hideableVars)
					{
						// Variable entries are matched by name with an & prefix, so a variable
						// Total matches AttributeName "&Total".
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"&{0}\"", var.Name, parentForm.GetVariableByType("GridColumn")));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetVariableByType("IsVisibleVariable"), parentForm.GetVariableByType("GridColumn")));
					}
					foreach (var var in hideableSDTVars)
					{
						// SDT entries are matched with an SDT: prefix, so Items matches
						// "SDT:Items". Their visibility comes from IsVisibleSDTVariable rather
						// than IsVisibleVariable.
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", var.Name, parentForm.GetVariableByType("GridColumn")));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetVariableByType("IsVisibleSDTVariable"), parentForm.GetVariableByType("GridColumn")));
					}
					// No Otherwise branch is emitted, so an entry matching no case keeps the
					// ShowAttribute it was loaded with.
					sb.AppendLine("\t\tEndCase");
					sb.AppendLine("EndFor");
					// The trailing True is passed along with the same InternalName key used for
					// loading.
					sb.AppendLine(string.Format("SELDAZOSaveGridColumns.Call(&Pgmname, !\"{1}\",&{0}, True)", parentForm.GetVariableByType("GridColumns"), InternalName));
					sb.AppendLine(string.Format("Do {0}", ParentObject.GetMethod("HideShowColumns")));
				}
			}

			// The selected order is copied from the grid settings only when both order-by checks
			// pass.
			if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
			{
				sb.AppendLine("&" + ParentObject.GetVariableByType("SelectedOrderBy") + " = &" + ParentObject.GetVariableByType("GridSettingsOrderedBy"));
			}
		}

		// The GridColumnsNode child is fetched when each query is built, but filtering runs only
		// when a result is enumerated. As a result, IsEmpty and each later foreach re-evaluate the
		// property checks.
		public void GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			// A variable is hideable when it isn't shown on grid initialization, has no computed
			// formula value, and is visible.
			hideableVars = from var in GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>()
						   where (!Property.SHOW_ON_GRID_INITIALIZATION.GetValueOrDefault(var) && !Generator.GetHasComputedValue(var.PropertiesValues, KBObject.PROPERTY_FORMULA) && var.GetPropertyValueBoolean(Property.VISIBLE))
						   select var;
			// Like variables and attributes, SDT variables are hideable only when
			// SHOW_ON_GRID_INITIALIZATION is false, and the filter applies no formula check.
			hideableSDTVars = from var in GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>()
							  where (!Property.SHOW_ON_GRID_INITIALIZATION.GetValueOrDefault(var) && var.GetPropertyValueBoolean(Property.VISIBLE))
							  select var;
			// Attributes use the same visibility and initialization test as SDT variables, with no
			// formula check.
			hideableAtts = from att in GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>()
						   where (!Property.SHOW_ON_GRID_INITIALIZATION.GetValueOrDefault(att) && att.GetPropertyValueBoolean(Property.VISIBLE))
						   select att;
		}

		// Concatenates the Load-event initialization code of every Combo under Columns, in element
		// order, passing an empty string and two nulls as the remaining arguments.
		internal override void LoadComboActions(StringBuilder sb)
		{
			foreach (IInitialize Combo in SelectElements("Columns/Combo"))
			{
				sb.Append(Combo.Initialize(string.Empty, Event_Type.Load, null, null));
			}
		}

		// Returns the same content as GridSDTVariables, which is rebuilt on every call.
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			return GridSDTVariables;
		}

		// Each read creates a new collection, so adding to the result doesn't change the node's
		// children.
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				BaseCollection<IGridVariableNode> gridVariables = new BaseCollection<IGridVariableNode>();
				foreach (VariableNode varNode in SelectElements("Columns/Variable"))
				{
					gridVariables.Add(varNode);
				}
				return gridVariables;
			}
		}

		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
                BaseCollection<IGridSDTVariableNode> gridVariables = new BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode varNode in SelectElements("Columns/SDTVariable"))
				{
					gridVariables.Add(varNode);
				}
				return gridVariables;
			}
		}

		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				BaseCollection<IGridAttributeNode> gridVariables = new BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode attNode in SelectElements("Columns/Attribute"))
				{
					gridVariables.Add(attNode);
				}
				return gridVariables;
			}
		}

		// The path union collects both Action and Combo elements under Columns into one
		// collection.
		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> gridActions = new BaseCollection<IInitialize>();
				foreach (IInitialize varNode in SelectElements("Columns/Action | Columns/Combo"))
				{
					gridActions.Add(varNode);
				}
				return gridActions;
			}
		}

		// Always true for this grid type.
		internal override bool HandlesOrderSelectionInGrid()
		{
			return true;
		}

		// Emits nothing unless the columns or rows carry conditional classes.
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			GridColumnsNode columns = GetChildByType<GridColumnsNode>();

			if (HasConditionalRowOrCellClasses(columns))
			{
				// With row classes, each condition gets a Case branch that emits child code for
				// its row class, and Otherwise emits it with null. For example, two conditions
				// produce three calls of AppendChildConditionalClassCodeForRowClass.
				if (HasConditionalRowClasses())
				{
					sb.AppendLine("Do Case");
					foreach (ConditionalThemeClass ctc in ConditionalRowClasses.ConditionalClasses)
					{
						sb.AppendLine("Case " + ctc.ConditionName);
						AppendChildConditionalClassCodeForRowClass(sb, ctc.RowClassName);
					}
					sb.AppendLine("Otherwise");
					AppendChildConditionalClassCodeForRowClass(sb, null);
					sb.AppendLine("EndCase");
				}
				else
				{
					// Without row classes, the child conditional code is emitted once with no row
					// class.
					AppendChildConditionalClassCodeForRowClass(sb, null);
				}
			}
		}
	}
}
