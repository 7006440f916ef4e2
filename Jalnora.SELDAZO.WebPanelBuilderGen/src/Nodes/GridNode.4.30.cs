/*
 * Emits generated source text for a web panel grid into StringBuilders, based on the grid's column
 * children held under its GridColumnsNode child. The column kinds (attributes, variables, SDT
 * variables, combos and actions) are exposed through query helpers and collection properties.
 * Those feed two writers: the save-settings code, which stores the columns' visibility, and the
 * load code, which assigns CSS classes to each column per row. The class attributes declare the
 * variables, controls and methods this code refers to by logical name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Definitions;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.Common.Helpers;

using Jalnora.Architecture.Common.Objects;

using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common;

using Jalnora.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.CodeGenerator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Genexus.Common.Interactions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each declaration pairs a logical name from VariablesNames, ControlsNames or MethodsNames
	// with a name template containing {InternalName}; the GetVariableName and GetMethodName calls
	// below refer to these entries by logical name.
	[VariableDef(VariablesNames.GridTotal, VariableVisibilityType.Invisible, "GridTotal_{InternalName}", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef(VariablesNames.GridTotals, VariableVisibilityType.Invisible, "GridTotals_{InternalName}", true)]
	[VariableDef(VariablesNames.GridOrders, VariableVisibilityType.Invisible, "GridOrders_{InternalName}", true)]
	[ControlDef(ControlsNames.ColumnFilterSections, ControlType.Type_Array, ControlVisibilityType.Invisible, "ColumnFilterSections_{InternalName}", false)]
	[VariableDef(VariablesNames.SelectedOrderBy, VariableVisibilityType.Invisible, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef(VariablesNames.GridOrder, VariableVisibilityType.Invisible, "GridOrder_{InternalName}", true)]
	[VariableDef(VariablesNames.GridColumns, VariableVisibilityType.Invisible, "GridColumns_{InternalName}", true)]
	[VariableDef(Jalnora.SELDAZO.Common.VariablesNames.ErrorMesasge, VariableVisibilityType.Invisible, "ExcelErr_{InternalName}", true)]
	[VariableDef(VariablesNames.GridColumn, VariableVisibilityType.Invisible, "GridColumn_{InternalName}", true)]
	[VariableDef(VariablesNames.ExcelFileName, VariableVisibilityType.Invisible, "ExcelFileName_{InternalName}", true)]
	[ControlDef(ControlsNames.ExportControl, ControlType.Type_Array, ControlVisibilityType.Invisible, "Export_{InternalName}", false)]
	[MethodDef(MethodsNames.HideShowColumns, Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.Callable, MethodVisibilityType.Invisible , "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef(MethodsNames.OnLineActivateSubroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.Callable, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef(MethodsNames.OnLineActivateEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.Event, MethodVisibilityType.Invisible, "{InternalName}.OnLineActivate", true)]
	[MethodDef(MethodsNames.SelectColumns, Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.Event, MethodVisibilityType.Invisible, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef(MethodsNames.OrderByUCClick, Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.Event, MethodVisibilityType.Invisible, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef(ControlsNames.OrderByUC, ControlType.Type_Array, ControlVisibilityType.Invisible, "OrderByUC_{InternalName}", false)]
	[ControlDef(ControlsNames.GridTotalsUC, ControlType.Type_Array, ControlVisibilityType.Invisible, "GridTotalsUC_{InternalName}", false)]
	[ControlDef(ControlsNames.GridFiltersUC, ControlType.Type_Array, ControlVisibilityType.Invisible, "GridFiltersUC_{InternalName}", false)]
	[MethodDef(MethodsNames.ExportEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.Event, MethodVisibilityType.Invisible, "'Export_{InternalName}'", true)]
	[MethodDef(MethodsNames.SwitchToGridView, Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.Event, MethodVisibilityType.Visible, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef(ControlsNames.SelectColumns, ControlType.Type_Array, ControlVisibilityType.Invisible, "SELDAZOSelectColumns{InternalName}", false)]
	public class GridNode : BaseGridNode, IVariablesGenerator , IGrid , IGenerateObject
	{
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			// Base save code is written first, so the column-visibility and order-by lines below
			// come after it in the output.
			base.AppendSpecificSaveSettingsCode(sb);
			// Column code is emitted only when runtime column selection is enabled and at least
			// one hideable column exists. The emitted code loads the stored column list and copies
			// each column's visibility variable into ShowAttribute. It then saves the list and
			// re-applies visibility through HideShowColumns.
			if (GetAllowRuntimeColumnSelectionValue())
			{
				// The column list and loop variable names are resolved through the parent form
				// rather than through the grid itself.
				WebFormNode form = GetParent() as WebFormNode;
				IEnumerable<AttributeNode> atts;
				IEnumerable<VariableNode> vars;
				IEnumerable<SDTVariableNode> sdts;
				GetHideableColumns(out atts, out vars, out sdts);
				// With no hideable columns this block is skipped, so no empty Do Case or pointless
				// load/save calls are generated.
				if (!atts.IsEmpty() || !vars.IsEmpty() || !sdts.IsEmpty())
				{
					sb.AppendLine("Do " + this.GetMethodName("LoadAvailableColumns"));
					// The grid's FullyQualifiedName is passed as a literal together with &Pgmname,
					// keying the stored column list to this program and this grid.
					sb.AppendLine(string.Format("SELDAZOLoadGridColumns.Call(&Pgmname, !\"{1}\", &{0})", form.GetVariableName(VariablesNames.GridColumns), this.FullyQualifiedName));
					sb.AppendLine(string.Format("For &{0} In &{1}", form.GetVariableName(VariablesNames.GridColumn), form.GetVariableName(VariablesNames.GridColumns)));
					sb.AppendLine("\tDo Case");
					foreach (var att in atts)
					{
						// The three loops tell column kinds apart by the AttributeName key:
						// attributes use the bare name expression, variables get an "&" prefix and
						// SDT variables an "SDT:" prefix. For example, a variable whose name
						// expression is Total matches the key "&Total".
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"{0}\"", att.ToNameExpression(), form.GetVariableName(VariablesNames.GridColumn)));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", att.GetVariableName("IsVisibleVariable"), form.GetVariableName(VariablesNames.GridColumn)));
					}
					foreach (var var in vars)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"&{0}\"", var.ToNameExpression(), form.GetVariableName(VariablesNames.GridColumn)));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetVariableName("IsVisibleVariable"), form.GetVariableName(VariablesNames.GridColumn)));
					}
					foreach (var sdt in sdts)
					{
						// SDT columns read their visibility from the IsVisibleSDTVariable
						// variable, not from IsVisibleVariable as the other kinds do.
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", sdt.ToNameExpression(), form.GetVariableName(VariablesNames.GridColumn)));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", sdt.GetVariableName("IsVisibleSDTVariable"), form.GetVariableName(VariablesNames.GridColumn)));
					}
					sb.AppendLine("\t\tEndCase");
					sb.AppendLine("EndFor");
					sb.AppendLine(string.Format("SELDAZOSaveGridColumns.Call(&Pgmname, !\"{1}\",&{0}, True)", form.GetVariableName(VariablesNames.GridColumns), this.FullyQualifiedName));
					sb.AppendLine(string.Format("Do {0}", this.GetMethodName(MethodsNames.HideShowColumns)));
				}
			}
			// The selected order is restored only when both the order-by user control and the
			// order-by UI are generated.
			if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
			{
				sb.AppendLine("&" + this.GetVariableName(VariablesNames.SelectedOrderBy) + " = &" + this.GetVariableName("GridSettingsOrderedBy"));
			}
		}
		// A column is hideable when its SourceLevel is Level and it is not required for grouping;
		// plain variables must also have a Dynamic source type. The results are deferred LINQ
		// queries, so the filters run again on every enumeration; the save code above enumerates
		// each one twice.
		public void GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			hideableAtts = from att in this.GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>()
						   where att.SourceLevel == AttributeSourceLevel.Level && att.IsRequiredForGrouping == false
						   select att;
			hideableVars = from var in this.GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>()
						   where var.SourceLevel == AttributeSourceLevel.Level && !var.IsRequiredForGrouping && var.SourceTypeOrThrow == UserDefinedVariableSourceType.Dynamic
						   select var;
			hideableSDTVars = from var in this.GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>()
							  where var.SourceLevel == AttributeSourceLevel.Level && var.IsRequiredForGrouping == false
							  select var;
		}

		#region class overrides

		internal override void LoadComboActions(StringBuilder sb)
		{
			// Each Combo under Columns is cast to IInitialize, and its Load-event initialization
			// text is appended in element order.
			foreach (var combo in this.SelectElements("Columns/Combo"))
			{
				IInitialize initialize = (IInitialize)combo;
				sb.Append(initialize.Initialize(string.Empty, Event_Type.Load));
			}
		}

		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			// Yields the SDT variable children of the columns node lazily, one per enumeration
			// step.
			foreach (SDTVariableNode node in base.GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>())
			{
				yield return node;
			}
		}
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				// A new collection is built on every get, so callers see the current
				// Columns/Variable children and may modify the result without affecting the node.
				// The same holds for the properties below.
				BaseCollection<IGridVariableNode> col = new BaseCollection<IGridVariableNode>();
				foreach (VariableNode node in this.SelectElements("Columns/Variable"))
				{
					col.Add(node);
				}
				return col;
			}
		}
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> col = new BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode node in this.SelectElements("Columns/SDTVariable"))
				{
					col.Add(node);
				}
				return col;
			}
		}
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				BaseCollection<IGridAttributeNode> col = new BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode node in this.SelectElements("Columns/Attribute"))
				{
					col.Add(node);
				}
				return col;
			}
		}
		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> col = new BaseCollection<IInitialize>();
				// The selector collects both Action and Combo columns into one collection of
				// initializable in-grid elements.
				foreach (IInitialize node in this.SelectElements("Columns/Action | Columns/Combo"))
				{
					col.Add(node);
				}
				return col;
			}
		}

		internal override bool HandlesOrderSelectionInGrid()
		{
			// Always reports true for this grid type.
			return true;
		}
		#endregion
		#region BaseGridNode implementation
		// Nothing is emitted unless the columns have conditional row or cell classes. With row
		// classes, a Do Case gets one Case per condition, each passing that condition's class,
		// plus an Otherwise that passes null. For example, two conditional row classes produce the
		// child class code three times. With only cell classes, the child code is written once
		// with null.
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{			
			GridColumnsNode gridColumnsNode = this.GetChildByType<GridColumnsNode>();
			if (this.HasConditionalRowOrCellClasses(gridColumnsNode))
			{
				if (this.HasConditionalRowClasses())
				{
					sb.AppendLine("Do Case");
					foreach (ConditionalThemeClass conditionalClass in ConditionalRowClasses.ConditionalClasses)
					{
						sb.AppendLine("Case " + conditionalClass.Condition);
						this.AppendChildConditionalClassCodeForRowClass(sb, conditionalClass.CssClassType);
					}
					sb.AppendLine("Otherwise");
					this.AppendChildConditionalClassCodeForRowClass(sb, null);
					sb.AppendLine("EndCase");
				}
				else
				{
					this.AppendChildConditionalClassCodeForRowClass(sb, null);
				}
			}
		}

		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			// When row selection is included, the ItemSelected column class combines the
			// selected-row class with rowClass. A null or empty rowClass leaves only the
			// selected-row class.
			if (this.ShouldIncludeRowSelection())
			{
				List<string> tags = new List<string>();
				tags.Add(((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().ApplicationClasses.DataGridSelectedRowCssClass);
				if (!string.IsNullOrEmpty(rowClass))
				{
					tags.Add(rowClass);
				}
				// Each tag is quoted and the tags are joined with a space literal. For example,
				// tags A and B give "A" + !" " + "B", and a single tag gives just "A".
				string str = string.Join(" + !\" \" + ", tags.Select(t => "\"" + t + "\"").ToArray());
				sb.AppendLine("&" + this.GetVariableName("ItemSelected") + ".ColumnClass = " + str);
			}
			// Combos and actions come straight from the columns node, while attributes, variables
			// and SDT variables come through the collection properties. In every case, each child
			// writes its own class code for the given rowClass.
			foreach (ComboNode child in this.GetChildByType<GridColumnsNode>().GetChildrenByType<ComboNode>())
			{
				child.AppendGridChildCondClassCode(sb, rowClass);
			}
			foreach (ActionNode child in this.GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
			{
				child.AppendGridChildCondClassCode(sb, rowClass);
			}
			foreach (AttributeNode child in this.GridAttributes)
			{
				child.AppendGridChildCondClassCode(sb, rowClass);
			}
			foreach (VariableNode child in this.GridVariables)
			{
				child.AppendGridChildCondClassCode(sb, rowClass);
			}
			foreach (SDTVariableNode child in this.GridSDTVariables)
			{
				child.AppendGridChildCondClassCode(sb, rowClass);
			}
		}

		#endregion
	}
}
