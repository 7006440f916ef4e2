/*
 * Generates code text for a grid node and lists the form variables that code needs. During refresh
 * it optionally syncs the order-by selection and calls the column show/hide subroutine, then emits
 * conditional-class initialization for the column children. Aggregation code rebuilds a totals
 * collection for the totals control. Conditional class code per row class goes to the selection
 * column and each column child. GetVariables yields the pagination control, paging, sorting and
 * attribute-copy variables, followed by those from a WebFormHtmlBlockGenerator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.BuiltIn;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Events;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Generation;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Graph.Model;
using Jalnora.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes register the node with its controls, variables and methods; each name
	// template contains an {InternalName} placeholder, so two grids on one form get distinct
	// generated names.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]

	[ControlDef("ExportControl", ControlType_Enum.ButtonOrHotspot, ControlVisibilityType_Enum.DisplayControlAndCallsToLanguage, "Export_{InternalName}", false)]

	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.StandAloneVariable, "ExcelErr_{InternalName}")]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.StandAloneVariable, "ExcelFileName_{InternalName}")]

	// E_SelectColumns 
	[MethodDef("SelectColumns", MethodType_Enum.ConditionalClause, MethodVisibilityType_Enum.CalledViaRaiseEvent,"'E_SelectColumns({InternalName})'")]
	[ControlDef("SelectColumns", ControlType_Enum.ButtonOrHotspot, ControlVisibilityType_Enum.DisplayControlAndCallsToLanguage, "SELDAZOSelectColumns{InternalName}", false)]

	// E_HideShowColumns 
	[MethodDef("HideShowColumns", MethodType_Enum.SubroutineOrEvent, MethodVisibilityType_Enum.CalledViaRaiseEvent ,"'E_HideShowColumns({InternalName})'",true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.StandAloneVariable, "SelectedOrderBy_{InternalName}")]

	[ControlDef("OrderByUC", ControlType_Enum.ButtonOrHotspot, ControlVisibilityType_Enum.DisplayControlAndCallsToLanguage, "OrderByUC_{InternalName}",false)]
	[MethodDef("OrderByUCClick", MethodType_Enum.ConditionalClause, MethodVisibilityType_Enum.CalledViaRaiseEvent, "OrderByUC_{InternalName}.OrderByChanged", true)]

	// OnLineActivate
	[VariableDef("GridOrders", VariableVisibilityType_Enum.StandAloneVariable, "GridOrders_{InternalName}")]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.StandAloneVariable, "GridOrder_{InternalName}")]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.ConditionalClause, MethodVisibilityType_Enum.CalledViaRaiseEvent,"{InternalName}.OnLineActivate")]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.SubroutineOrEvent, MethodVisibilityType_Enum.CalledOnlyInternally, "'U_OnLineActivate({InternalName})'", true)]

	// Export:
	[MethodDef("ExportEvent", MethodType_Enum.ConditionalClause, MethodVisibilityType_Enum.CalledViaRaiseEvent,"'Export_{InternalName}'")]

	[VariableDef("GridTotals", VariableVisibilityType_Enum.StandAloneVariable, "GridTotals_{InternalName}")]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.StandAloneVariable, "GridTotal_{InternalName}")]
	[ControlDef("GridTotalsUC", ControlType_Enum.ButtonOrHotspot, ControlVisibilityType_Enum.DisplayControlAndCallsToLanguage, "GridTotalsUC_{InternalName}",false)]

	[MethodDef("SwitchToGridView", MethodType_Enum.ConditionalClause, MethodVisibilityType_Enum.NotSupported, "'ToggleContentView_{InternalName}'")]

	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// Emits the class assignments for one row class. The selection column gets the
		// selected-row theme class, plus rowClass when that is non-empty. Each column child then
		// gets its own conditional code, in this order: combos, actions, attributes, variables,
		// SDT variables.
		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			if (ShouldIncludeRowSelection())
			{
				List<string> clSelectors = new List<string>();
				clSelectors.Add(this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WebPanelGridRowSelectedClass);
				if (!string.IsNullOrEmpty(rowClass))
					clSelectors.Add(rowClass);

				// Produces a generated string concatenation separated by a space; with selected
				// class "Sel" and rowClass "Odd" the result is ThemeClass:Sel + !" " +
				// ThemeClass:Odd, and with an empty rowClass just ThemeClass:Sel.
				string fullClassSelector = string.Join(" + !\" \" + ", clSelectors.Select(i => $"ThemeClass:{i}").ToArray());
				sb.AppendLine($"&{QualifyMemberThisIfNeeded("ItemSelected")}.ColumnClass = " + fullClassSelector);
			}

			// Combos and actions are read directly from the GridColumnsNode child, while
			// attributes, variables and SDT variables come from the GridAttributes, GridVariables
			// and GridSDTVariables collections.
			foreach (ComboNode item in base.GetChildByType<GridColumnsNode>().GetChildrenByType<ComboNode>())
			{
				AppendTypeVariableConditionalCode<BaseColumnCommonProperties>(item, sb, rowClass);
			}

			foreach (ActionNode item in base.GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
			{
				AppendTypeVariableConditionalCode<BaseColumnCommonProperties>(item, sb, rowClass);
			}

			foreach (AttributeNode item in GridAttributes)
				AppendTypeVariableConditionalCode<AttributeCommonProperties>(item, sb, rowClass);

			foreach (VariableNode item in GridVariables)
				AppendTypeVariableConditionalCode<VariableCommonProperties>(item, sb, rowClass);

			foreach (SDTVariableNode item in GridSDTVariables)
				AppendTypeVariableConditionalCode<SDTVariableCommonProperties>(item, sb, rowClass);
		}

		// True when the grid has row-level conditional classes or any attribute, variable or SDT
		// variable column has them; other column kinds, such as combos and actions, are not
		// inspected here.
		private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{
			if (HasConditionalRowClasses())
				return true;

			foreach (BaseDesignerNode child in cols)
			{
				// Both the ConditionalClasses wrapper and its inner list must be present and
				// non-empty; a null wrapper counts the same as no classes.
				if (child is AttributeNode att && att.CommonProperties is AttributeCommonProperties avcp && avcp.ConditionalClasses is not null && !avcp.ConditionalClasses.ConditionalClasses.IsEmpty())
				{
					return true;
				}
				if (child is VariableNode var && var.CommonProperties is VariableCommonProperties vcp && vcp.ConditionalClasses is not null && !vcp.ConditionalClasses.ConditionalClasses.IsEmpty())
				{
					return true;
				}
				if (child is SDTVariableNode sdt && sdt.CommonProperties is SDTVariableCommonProperties stdvcp && stdvcp.ConditionalClasses is not null && !stdvcp.ConditionalClasses.ConditionalClasses.IsEmpty())
				{
					return true;
				}
			}

			return false;
		}

		private bool HasConditionalRowClasses()
		{
			// A null container or a null inner list at either level means no row classes.
			return ConditionalRowClasses is not null && ConditionalRowClasses.ConditionalClasses is not null && !ConditionalRowClasses.ConditionalClasses.IsEmpty();
		}



		#region Generator Methods

		/// <summary>
		/// Generates some code into refresh method of grid for specific grid accordingly with grids types
		/// </summary>
		/// <param name="sb"></param>
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			
			// Refresh code order: copy OrderedBy into SelectedOrderBy for the order-by control,
			// call HideShowColumns when runtime column selection is allowed, then emit the class
			// initialization.
			if (ShouldGenerateOrderByUserControl())
				sb.AppendLine($"&{QualifyMemberThisIfNeeded("SelectedOrderBy")} = &{QualifyMemberThisIfNeeded("OrderedBy")}");
			
			if (AllowRuntimeColumnSelection) 
				sb.AppendLine($"Do {QualifyMemberThisIfNeeded("HideShowColumns")}");
			
			AppendConditionalRowClassesInitializationCode(sb);
		}
		// Writes nothing unless HasConditionalRowOrCellClasses finds a conditional class.
		// Otherwise the selection column header gets the selected-row class, and initialization
		// runs for attributes, variables, SDT variables and actions, in that order.
		private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
			GridColumnsNode cols = base.GetChildByType<GridColumnsNode>();

			if (HasConditionalRowOrCellClasses(cols))
			{
				if(ShouldIncludeRowSelection())
					sb.AppendLine($"&{QualifyMemberThisIfNeeded("ItemSelected")}.ColumnHeaderClass = ThemeClass:{this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WebPanelGridRowSelectedClass}");

				foreach (AttributeNode item in cols.GetChildrenByType<AttributeNode>())
				{
					GenerateConditionalClassesInitializationCode(sb, item);
				}

				foreach (VariableNode item in cols.GetChildrenByType<VariableNode>())
				{
					GenerateConditionalClassesInitializationCode(sb, item);
				}

				foreach (SDTVariableNode item in cols.GetChildrenByType<SDTVariableNode>())
				{
					GenerateConditionalClassesInitializationCode(sb, item);
				}

				foreach (ActionNode item in cols.GetChildrenByType<ActionNode>())
				{
					GenerateConditionalClassesInitializationCode(sb, item);
				}
				
			}
		}
		
		// TitleFormat is set to 1 before the Title is assigned an HTML checkbox. The control name
		// fills both {0} slots: the target of the assignment and the quoted argument to
		// checkallgrid. The class attribute receives string.Empty.
		internal override void GenerateCheckAllCode(StringBuilder sb)
		{
			sb.AppendLine($"&{QualifyMemberThisIfNeeded("ItemSelected")}.TitleFormat = 1");
			sb.AppendLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", QualifyMemberThisIfNeeded("ItemSelected"), string.Empty));
		}

		internal override void AppendGridRefreshAggregationSpecificCode(StringBuilder sb)
		{
			// The base aggregation code is written first; the totals control binding and
			// collection rebuild follow it.
			base.AppendGridRefreshAggregationSpecificCode(sb);

			sb.AppendLine($"{QualifyMemberThisIfNeeded("GridTotalsUC")}.GridControlName = {QualifyMemberThisIfNeeded("Grid")}.InternalName");

			// Clearing before adding keeps repeated refreshes from accumulating totals.
			sb.AppendLine($"&{QualifyMemberThisIfNeeded("GridTotals")}.Clear()");

			// Column indexes are 1-based, and the selection column, when present, takes the first
			// slot.
			int columnIndex = 1;

			if (ShouldIncludeRowSelection())
				columnIndex++;

			foreach (BaseDesignerNode child in base.GetChildByType<GridColumnsNode>())
			{
				// Only IGridItem children whose IncludeAggregationSum is not None produce a total
				// entry.
				if (child is IGridItem && ((IGridItem)child).IncludeAggregationSum != IncludeAggregation_Enum.None)
				{
				
					// Average is the default; only SumAndPrint switches to sum, so any other
					// non-None value yields an average caption.
					string operation = "K2BT_ColumnAggregation_Average";
					if (((IGridItem)child).IncludeAggregationSum == IncludeAggregation_Enum.SumAndPrint)
					{
						operation = "K2BT_ColumnAggregation_Sum";
					}

					sb.AppendLine($"&{QualifyMemberThisIfNeeded("GridTotal")} = new()");
					sb.AppendLine($"&{QualifyMemberThisIfNeeded("GridTotal")}.ColumnIndex = {columnIndex}");
					sb.AppendLine($"&{QualifyMemberThisIfNeeded("GridTotal")}.Caption = \"{operation}\"");
					sb.AppendLine($"&{QualifyMemberThisIfNeeded("GridTotal")}.Value = &{((IGridItem)child).DataSource}.ToFormattedString()");
					sb.AppendLine($"&{QualifyMemberThisIfNeeded("GridTotals")}.Add(&{QualifyMemberThisIfNeeded("GridTotal")})");
				}

				// The index advances for every child, aggregated or not, so it tracks column
				// position. Example: with row selection and columns A (no aggregation) then B
				// (SumAndPrint), B gets ColumnIndex 3 and caption K2BT_ColumnAggregation_Sum.
				columnIndex++;
			}
		}

		#endregion Generator Methods

		#region Variables

		// An iterator, so none of this runs until the result is enumerated. Every call creates a
		// new WebFormHtmlBlockGenerator, which supplies the sorted-by and generation variables.
		public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// The application version check decides whether the pagination control and attribute
			// copies are created as in/out variables or plain ones.
			bool writeOnlyRead = CommonHelper.CheckApplicationAtLeast(this, WOKTags.GXCore18U8);
			WebFormHtmlBlockGenerator rrp = new WebFormHtmlBlockGenerator(this);

			Variable thisIsMyPaginationUC = writeOnlyRead ? InnerVariableGenerator.CreateInOutVariable(this, PAGINATION_UC) :
													   InnerVariableGenerator.CreateVariable(this, PAGINATION_UC);
			// On the refresh-code path the pagination variable loses its external name and is
			// described as a wrapper control name.
			if (ShouldAppendGridRefreshCode())
			{
				thisIsMyPaginationUC.ExternalName = "";
				thisIsMyPaginationUC.Description = "Wrapper ControlName";
			}

			thisIsMyPaginationUC.IsControlName = true;

			yield return new FormVariable(thisIsMyPaginationUC, VariableKind_Enum.General, VariableProperties_Enum.None);

			if (ShouldGenerateAtt())
			{
				yield return new FormVariable(InnerVariableGenerator.CreateVariable(this, ACTIVE_PAGE), VariableKind_Enum.General, VariableProperties_Enum.If);
				yield return new FormVariable(InnerVariableGenerator.CreateVariable(this, TOTAL_PAGES), VariableKind_Enum.General, VariableProperties_Enum.If);
			}

			// Sorting variables appear only when an order is set and column filters are shown; the
			// SelectedOrderBy int variable itself is yielded only under
			// ShouldUseOriginalGridGeneratedCode, while the generator's sorted-by variables are
			// yielded in either case.
			if (OrderedBy != 0 && ShowColumnFilters)
			{
				Variable sortedBy = WOKTags.VariableWith("&" + this.SelectedOrderBy);
				sortedBy.ExternalName = "";
				sortedBy.Type.Type = "int";
				if(ShouldUseOriginalGridGeneratedCode())
					yield return new FormVariable(sortedBy, VariableKind_Enum.Sorted);
				
				foreach (var gridOrder in rrp.GetSortedByVariable(this, this.Parent))
				{
					yield return gridOrder;
				}
			}

			foreach (AttributeNode attNode in this.GridAttributes)
			{
				// Each grid attribute yields only a copy variable, whose name is built from the
				// attribute name and the original variable's Id.
				Variable originalAttVar = InnerVariableGenerator.CreateVariable(this, attNode);
				Variable copyAttVar = writeOnlyRead ? InnerVariableGenerator.CreateInOutVariable(this, GetAttributeCopyVariableName(attNode.Name, originalAttVar.Id)) :
													  InnerVariableGenerator.CreateVariable(this, GetAttributeCopyVariableName(attNode.Name, originalAttVar.Id));

				// The copy takes the original's external name only when neither the original grid
				// code nor the refresh-code path is used.
				if (!ShouldUseOriginalGridGeneratedCode() && !ShouldAppendGridRefreshCode())
				{
					copyAttVar.ExternalName = originalAttVar.ExternalName;
				}
				yield return new FormVariable(copyAttVar, VariableKind_Enum.MappedVariable, VariableProperties_Enum.None);
			}

			foreach (var gridOrder in rrp.GetGenerationVariables(varPart))
			{
				yield return gridOrder;
			}
		}

		#endregion Variables

		#region IW

		public string[] GetAvailableClasses()
		{
			// Splits the comma list without trimming, so "A, B" yields ThemeClass:A and
			// "ThemeClass: B", and an empty setting yields a single "ThemeClass:" entry.
			return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ClassesWebPanel.Split(new char[] { ',' }).Select(i => $"ThemeClass:{i}").ToArray();
		}

		#endregion IW

	}

}
