/*
 * Emits generated source lines into a StringBuilder for the grid's refresh step and for per-row
 * and per-cell conditional classes. AppendSpecificGridRefreshCode drives the refresh output in a
 * fixed order: order-by sync, grid configuration call, conditional class code, filters control
 * setup, overflow menu wiring. Conditional class code is written only when
 * HasConditionalRowOrCellClasses finds classes on the grid or on a column. The overloads taking a
 * child node do the per-column work. Names in the output come from GetVariableName, GetMethodName
 * and GetControlName.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Keys declared here, such as SelectedOrderBy, ApplyGridConfiguration and OverflowMenuUC, are
	// the strings passed to GetVariableName, GetMethodName and GetControlName below. Each key is
	// paired with a name template that contains {InternalName}.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof (Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[ControlDef("ExportControl", ControlType_Enum.Panel, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Panel, ControlVisibilityType_Enum.Public, "SELDAZOSelectColumns{InternalName}", false)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("OrderByUC", ControlType_Enum.Panel, ControlVisibilityType_Enum.Public, "OrderByUC_{InternalName}", false)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.Panel, ControlVisibilityType_Enum.Public, "OverflowMenuUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.Panel, ControlVisibilityType_Enum.Public, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Panel, ControlVisibilityType_Enum.Public, "GridTotalsUC_{InternalName}", false)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Protected, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Protected, "GridOrder_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Protected, "SelectedOrderBy_{InternalName}", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Panel, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Panel, ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Panel, ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Panel, ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}", false)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Protected, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Protected, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Protected, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Protected, "GridTotal_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Protected, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn_{InternalName}", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{
		// Writes class code for one row class. The ItemSelected column gets its ColumnClass first,
		// and only when row selection is included. Each column child then gets the per-child
		// overload, in this order: action groups, actions, GridAttributes, GridVariables,
		// GridSDTVariables.
		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			if (ShouldIncludeRowSelection())
			{
				List<string> classes = new List<string>();
				// The RowSelectionClass setting is always the first class, so it comes before any
				// rowClass in the joined expression.
				classes.Add(((FormDesignerPart) Part).GetSettingsProperties<WebPanelDesignerSettings>().RowSelectionClass);
				if (!string.IsNullOrEmpty(rowClass))
				{
					classes.Add(rowClass);
				}
				// Each class becomes a quoted literal, and the literals are joined with a space
				// literal. With RowSelectionClass "Sel" and rowClass "Odd" the result is "Sel" +
				// !" " + "Odd". With a null or empty rowClass it is just "Sel".
				string cssClass = string.Join(" + !\" \" + ", classes.Select(c => "\"" + c + "\"").ToArray());
				AppendLine(sb, "&" + GetVariableName("ItemSelected") + ".ColumnClass = " + cssClass);
			}

			// Action groups and actions are read from the GridColumnsNode child, while attributes
			// and variables come from the Grid* collections.
			foreach (ActionGroupNode actionGroup in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionGroupNode>())
			{
				AppendChildConditionalClassCodeForRowClass(actionGroup, sb, rowClass);
			}

			foreach (ActionNode action in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
			{
				AppendChildConditionalClassCodeForRowClass(action, sb, rowClass);
			}

			foreach (AttributeNode attribute in GridAttributes)
			{
				AppendChildConditionalClassCodeForRowClass(attribute, sb, rowClass);
			}

			foreach (VariableNode variable in GridVariables)
			{
				AppendChildConditionalClassCodeForRowClass(variable, sb, rowClass);
			}

			foreach (SDTVariableNode sdt in GridSDTVariables)
			{
				AppendChildConditionalClassCodeForRowClass(sdt, sb, rowClass);
			}
		}

	    // Returns at the first hit. A hit is grid-level conditional row classes, or a direct
	    // column child that is an attribute, variable or SDT variable with a non-empty conditional
	    // class list. Actions and action groups are not checked, so classes on them alone give
	    // false.
	    private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
	    {
	        if (HasConditionalRowClasses())
	        {
	            return true;
	        }

	        foreach (BaseDesignerNode c in cols.Children)
	        {
	           if( c is AttributeNode)
	            {
	                AttributeNode attr = c as AttributeNode;
	                if (attr.ConditionalClasses != null && !(attr.ConditionalClasses.ConditionalClasses.IsEmpty()))
	                {
	                    return true;
	                }
                }
	           if(c is VariableNode)
	            {
	               VariableNode varNode = c as VariableNode;
	                // A hidden variable never makes this true, even when it has conditional
	                // classes.
	                if (!varNode.IsHidden && varNode.ConditionalClasses != null && !(varNode.ConditionalClasses.ConditionalClasses.IsEmpty()))
	                {
	                    return true;
	                }
                }
	           if (c is SDTVariableNode)
	            {
	                SDTVariableNode varNode = c as SDTVariableNode;
	                if (varNode.ConditionalClasses != null && !(varNode.ConditionalClasses.ConditionalClasses.IsEmpty()))
	                {
	                    return true;
	                }
	            }
	        }
	        return false;
	    }

        private bool HasConditionalRowClasses()
        {
            // All three checks must pass. A null wrapper, a null inner list or an empty list each
            // give false.
            return ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null &&
               !ConditionalRowClasses.ConditionalClasses.IsEmpty<Jalnora.SELDAZO.Common.Types.ConditionalThemeClass>();
        }

	    // The generated lines run in the order they are appended. SelectedOrderBy is copied from
	    // OrderedBy before the ApplyGridConfiguration call is emitted. The class, filters and menu
	    // setup come after both.
	    internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			if (ShouldGenerateOrderByUserControl())
			{
				// Written only when the order-by user control is generated, so the control's
				// selected value matches the grid's current ordering.
				AppendLine(sb, "&" + GetVariableName("SelectedOrderBy") + " = &" + GetVariableName("OrderedBy"));
			}

			if (ShouldGenerateGridConfiguration())
			{
				AppendLine(sb, "Do " + GetMethodName("ApplyGridConfiguration"));
			}

			AppendConditionalRowClassesInitializationCode(sb);
			AppendGridFiltersUCInitializationCode(sb);
			AppendGridActionOverflowMenuInitializationCode(sb);
		}

		// Writes an assignment only when both conditions hold. The form's WebFormGenerator must
		// equal the enum's default value, and the grid must have an overflow action menu or action
		// groups. The assignment gives the OverflowMenuUC control the grid control's InternalName.
		private void AppendGridActionOverflowMenuInitializationCode(StringBuilder sb)
		{
			if ((Part.RootNode as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum) &&
			    (ContainsOverflowActionMenu() || ContainsActionGroups()))
			{
				AppendLine(sb, GetControlName("OverflowMenuUC") + ".GridControlName = " + GetControlName("Grid") + ".InternalName");
			}
		}

		// All per-column class code depends on one grid-wide gate. Once it passes, every
		// attribute, variable, SDT variable, action and action group in the columns node goes to
		// the single-argument overload, not just the children that have classes. These loops do
		// not skip hidden variables.
		private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
			var cols = GetChildByType<GridColumnsNode>();
			if (HasConditionalRowOrCellClasses(cols))
			{
			    if (ShouldIncludeRowSelection())
			    {
			        // The header class is written as a StyleClass: reference to RowSelectionClass.
			        // This differs from the quoted string expression used for ColumnClass in the
			        // row-class method.
			        AppendLine(sb, "&" + GetVariableName("ItemSelected") + ".ColumnHeaderClass = StyleClass:" + ((FormDesignerPart) Part).GetSettingsProperties<WebPanelDesignerSettings>().RowSelectionClass);
			    }
			    // Children are handled by type in this order, not in their order in the columns
			    // node. So the generated lines group all attributes first and all action groups
			    // last.
			    foreach (AttributeNode attr in cols.GetChildrenByType<AttributeNode>())
			    {
			        AppendChildConditionalClassCodeForRowClass(attr, sb);
			    }
			    foreach (VariableNode varNode in cols.GetChildrenByType<VariableNode>())
			    {
			        AppendChildConditionalClassCodeForRowClass(varNode, sb);
			    }
			    foreach (SDTVariableNode varNode in cols.GetChildrenByType<SDTVariableNode>())
			    {
			        AppendChildConditionalClassCodeForRowClass(varNode, sb);
			    }
			    foreach (ActionNode actionNode in cols.GetChildrenByType<ActionNode>())
			    {
			        AppendChildConditionalClassCodeForRowClass(actionNode, sb);
			    }
			    foreach (ActionGroupNode actionGroupNode in cols.GetChildrenByType<ActionGroupNode>())
			    {
			        AppendChildConditionalClassCodeForRowClass(actionGroupNode, sb);
			    }
			}
		}
		
		#region Deprecated Methods

		// Emits two lines for the ItemSelected column title. TitleFormat is set to 1, then Title
		// is set to a check-all checkbox markup string.
		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
            AppendLine(sb, string.Format("&{0}.TitleFormat = 1", GetVariableName("ItemSelected")));
            // The generated ItemSelected name fills both {0} slots. The Title expression joins
            // three literals in the generated code so that the onClick reads
            // checkallgrid(event,'name');. {1} receives string.Empty, so the checkbox is written
            // with class="".
            AppendLine(sb, string.Format("&{0}.Title = " + "!'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + " + "!\"'{0}'\"" + " +  " + "!');\" class=\"{1}\" >'", GetVariableName("ItemSelected"), string.Empty));
		}

		#endregion
	}
}
